/*
 * Saves objects one file per type as XML under the app's files directory. Files are grouped by
 * build target and by a hashed folder built from a version string and the class type. Store caches
 * the object, then on a ThreadAction job serializes it, wraps it in an EncryptBrinenex keyed by
 * save_key_name, serializes the wrapper and writes it. The serializer lock keeps these writes in
 * order. Delete removes one type's file and cache entry, while DeleteAll moves the whole target
 * folder aside under a timestamped name.
 */
using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;

public partial class SaveGame {

	private static readonly string SAVE_PATH_FORMAT = "{0}/{1}";
	private static readonly string DATA_PATH_FORMAT = "{0}/{1}/{2}.{3}.xml";
	/// <summary>
	/// A null version gives "v_", so saves made without a version share one folder.
	/// </summary>
	private static string getVersionString(string name) { return string.Format("v{0}_", name); }

	private ISaveSerializer serializer = new SaveSerializerXML();

	private Dictionary<Type , object> cache = new Dictionary<Type, object>();

	//モード別に保存先を分ける
	private bool isUSE_GARRIREX_KTID;

	public SaveGame(string _save_key_name, string _version = null) {
		save_key_name = _save_key_name;
		// Stores a hash of the version string plus the runtime type name. The getter adds the
		// target prefix on each read.
		directory = LoaderSetting_Method.getHash(getVersionString(_version) + GetType());
		isRelease = LoaderSetting_Method.urltarget_instance.isRelease;
		urltargetCurrentName = LoaderSetting_Method.urltarget_instance.CurrentName;
	}

	private string ByteToString(byte[] characters) {
		UTF8Encoding encoding = new UTF8Encoding();
		return encoding.GetString(characters);
	}

	private byte[] StringToByte (string pXmlString) {
		UTF8Encoding encoding = new UTF8Encoding();
		return encoding.GetBytes(pXmlString);
	}

	public string save_key_name { get; set; }
	private bool isRelease;
	private string urltargetCurrentName;
	private string _directory;

	public string directory {
		get {
			// For example, a non-release target named "stage" with the flag set gives
			// "stage/KT.<hash>", and a release build gives "release/<hash>".
			string myKey = isUSE_GARRIREX_KTID ? ("KT." + _directory) : _directory;
			if(!isRelease){
				myKey = String.Format("{0}/{1}", urltargetCurrentName, myKey);
			}else{
				myKey = String.Format("{0}/{1}", "release", myKey);
			}
			return myKey;
		}
		set { _directory = value; }
	}
	private static string persistentDataPath {
		get {
			return PluginAndroid.GetFilesDirPath();
		}
	}
	private string getPath(string filename, Type tp)  {
		// The key name and the type name are both hashed, giving
		// "<files>/<directory>/<hash>.<hash>.xml".
		return string.Format(DATA_PATH_FORMAT, persistentDataPath, directory, LoaderSetting_Method.getHash(filename), LoaderSetting_Method.getHash(tp.ToString()));
	}

	private string SavePathRoot {
		// Stops above the hashed folder, so it covers every SaveGame of the current target.
		get { return string.Format(SAVE_PATH_FORMAT, persistentDataPath, !isRelease ? urltargetCurrentName : "release" ); }
	}
	private string SavePath {
		get { return string.Format(SAVE_PATH_FORMAT, persistentDataPath, directory); }
	}

	/// <summary>
	/// Store the specified obj.
	/// </summary>
	/// <param name="myData">myData.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public void Store<T> (T myData) where T : class {
		if(!System.IO.Directory.Exists(SavePath)) {
			System.IO.Directory.CreateDirectory(SavePath);
		}
		// The cache is updated at once, before the background write has finished.
		cache[typeof(T)] = myData;
		var myPath = getPath(save_key_name, typeof(T));
		Debug.Log("save save ...{0}\n{1}", typeof(T), myPath);
		ThreadAction.ThreadResult result = new ThreadAction.ThreadResult(typeof(T));
		result.job = ()=>{
			StoreAsync<T>(myData, myPath);
			result.item = true;
		};
		var callback = new Action<bool>(SaveAsyncCallback_OK<T>);
		ThreadAction.StartCoroutineAsync<bool>(typeof(SaveGame), result.job, callback, ref result);
	}

	public void StoreAsync<T> (T myData, string path) where T : class {
		lock(serializer) {		//スレッドはロックしてないとセーブタイミングずれる．
			// Two layers: the object is serialized and encrypted with save_key_name, and then the
			// EncryptBrinenex wrapper is serialized again. A reader has to undo both.
			byte[] data = serializer.Serialize<T>(myData);
			EncryptBrinenex encrypt = new EncryptBrinenex();
			encrypt.enc_key = save_key_name;
			encrypt.data = encrypt.encode(data, false);
			data = serializer.Serialize<EncryptBrinenex>(encrypt);
			// The serialized bytes are decoded as UTF-8 text before the serializer writes them.
			serializer.createSaveData(path, ByteToString(data));
		}
	}

	/// <summary>
	/// Delete the saved data of the specified type.
	/// </summary>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public void Delete<T>() where T : class {
		// The file is removed only when the folder exists, but the cache entry is cleared either
		// way.
		if(System.IO.Directory.Exists(SavePath)) {
			lock(serializer) {
				string path = getPath(save_key_name, typeof(T));
				serializer.deleteSaveData(path);
			}
		}
		if(cache.ContainsKey(typeof(T))) {
			cache.Remove(typeof(T));
		}
	}
	public void DeleteCache<T>() where T : class {
		if(cache.ContainsKey(typeof(T))) {
			cache.Remove(typeof(T));
		}
	}

	public void DeleteAll() {
		Debug.LogWarning("* SaveGame.DeleteAll !\n{0}",SavePathRoot);
		// The old root is renamed with a yyyyMMddHHmmss suffix instead of deleted. The result of
		// MoveAll is not acted on, and the cache is cleared either way.
		string newpath = SavePathRoot + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
		if(FileIO.MoveAll(SavePathRoot, newpath)) {
		}
		cache.Clear();
	}

	[ContextMenu("CacheClear")]
	public void CacheClear() { cache.Clear(); }

	[ContextMenu("DeleteAll for Editor")] 
	public void DeleteAllEditor() { DeleteAll(); }

	private static void SaveAsyncCallback_OK<T>(bool s) where T : class {}
	private static void SaveAsyncAction_OK<T>() where T : class {
		LoadRecoverActions.toResetAccount(null);
	}
	private static bool preload<T>() where T : class {
		// Returns true when there is no background frame, when it has no Messagetable, or when
		// that table has not finished loading.
		return !LocationEntityBase<BackGroundFrame>.getInstance()
			|| LocationEntityBase<BackGroundFrame>.getInstance().Messagetable == null
			|| !LocationEntityBase<BackGroundFrame>.getInstance().Messagetable.isLoaded();
	}
}
