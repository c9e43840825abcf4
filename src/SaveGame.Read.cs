using System;

public partial class SaveGame {

	/// <summary>
	/// The stored object of type T: the cached one, else the file undone in the reverse order of
	/// StoreAsync (the EncryptBrinenex wrapper, then the object). Null when nothing is saved or
	/// the file cannot be read.
	/// </summary>
	public T Read<T>() where T : class {
		object cached;
		if(cache.TryGetValue(typeof(T), out cached)) {
			return cached as T;
		}
		T result = null;
		var myPath = getPath(save_key_name, typeof(T));
		lock(serializer) {
			string text = serializer.readSaveData(myPath);
			if(text != null) {
				try {
					EncryptBrinenex encrypt = serializer.Deserialize<EncryptBrinenex>(StringToByte(text));
					encrypt.enc_key = save_key_name;
					result = serializer.Deserialize<T>(encrypt.decode(encrypt.data, false));
				} catch(Exception e) {
					Debug.LogWarning("broken save ...{0}\n{1}\n{2}", typeof(T), myPath, e);
					result = null;
				}
			}
		}
		if(result != null) {
			cache[typeof(T)] = result;
		}
		return result;
	}
}
