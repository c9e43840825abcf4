/// <summary>
/// Turns save objects into bytes and back, and reads and writes their files.
/// </summary>
public interface ISaveSerializer
{
	byte[] Serialize<T>(T data) where T : class;
	T Deserialize<T>(byte[] encryptbytes) where T : class;
	void createSaveData(string path, string log);
	string readSaveData(string path);
	void deleteSaveData(string path);
}
