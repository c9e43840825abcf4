/*
 * Holds save-data types for a Unity game: an encryptor that passes its stored key to
 * BRINENEX_Encryption, a generic list cache that reads and writes JSON arrays through the shared
 * save instance, and a file helper for log text. SaveGameList keeps one static cache for each
 * T/TJson pair. read loads it once, store replaces it, and Delete clears it so the next read loads
 * it again.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using LitJson;
using System.Collections.Generic;
using System.Linq;



public class JsonData_ClientShortLogNotification : JsonData {}

public class ClientShortLogNotification : LoginCheckparams
{
};

public class JsonData_ClientLogNotification : JsonData{}
public class ClientLogNotification : ISetting{}




public class ISavedata {
	public string isave_version {get;set;}
}

public class EncryptBrinenex:ISaveEncrypt
{


	public string enc_key { get; set ; }
	public byte[] data { get; set ; }


	public byte[] encode(byte[] dec , bool enableCryptEX=false)
	{
		// decode must be given the same enc_key and flag to reverse this output.
		return BRINENEX_Encryption.Encryption( dec, enc_key , enableCryptEX);
	}
	public byte[] decode( byte[] enc , bool enableCryptEX =false)
	{

		return BRINENEX_Encryption.Decryption(enc, enc_key , enableCryptEX);
	}
}

/// <summary>
/// save game list.
/// staic cache 
/// </summary>
public class SaveGameList<T,TJson> where T:new() where TJson:SaveJsonData,new()
{
	static public SaveGameList<T,TJson>cache;
//	member
	public List<T> list{ get; set; }

	static public SaveGameList<T,TJson> read(){
		// Only the first call reads storage. Later calls return the same object, so edits to list
		// are shared by all callers.
		if (cache == null) {
			Debug.LogFormat("<color=#ff0000>SaveGameList.read {0}/ {1}</color>", typeof(T), typeof(TJson));
			TJson json = LocationDefault<BackGroundFrame>.getSaveInstance().Read<TJson>() ;
			// A missing save gives an empty list instead of null.
			T []v = json==null?new T[0]:JsonMapper.ToObject<T[]>(json.json) ;
			cache = new SaveGameList<T,TJson >() ;
			cache.list = v.ToList() ;

		}
		return cache;
	}
	static public void store(SaveGameList<T,TJson > saveHundle ){
		Debug.LogFormat("<color=#ff0000>SaveGameList.store {0}/ {1}</color>", typeof(T), typeof(TJson));
		SaveGame save = LocationDefault<BackGroundFrame>.getSaveInstance() ;
		TJson st =new TJson();
		// For example, a list of two items is stored as a two-element JSON array string in
		// TJson.json.
		st.json = JsonMapper.ToJson(saveHundle.list.ToArray()) ;
		save.Store<TJson >(st );
		// After storing, the cache holds the caller's object itself.
		cache = saveHundle ;
	}
	static public void Delete(){
		LocationDefault<BackGroundFrame>.getSaveInstance().Delete<TJson>();
		cache = null;
	}
}
public class SaveJsonData : ISavedata {
	public string json {
		get;
		set;
	}
}

public class LogSerializerText :ISaveSerializer{
	public byte[] Serialize<T>(T data) where T : class
	{
		return null ;
	}
	public T Deserialize<T>(byte[] encryptbytes) where T : class
	{
		return (T)(object)null ;
	}


	public void createSaveData(string path, string log) {
		// Appends to the file, so repeated calls make it grow; File.AppendAllText creates the file
		// if it is absent.
		File.AppendAllText(path, log); // path の同じファイル名で保存されます
	}

	public string readSaveData(string path) {
		return File.ReadAllText(path); // path の同じファイル名で保存されます
	}

	public byte[] readBytes(string path) {
		return File.ReadAllBytes(path);
	}
	public void deleteSaveData(string path) {
		FileInfo fileInfo = new FileInfo(path);
		// A missing file is skipped instead of raising an error.
		if (fileInfo.Exists) {
			fileInfo.Delete();
		}
	}
}
