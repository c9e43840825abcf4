using UnityEngine;

/// <summary>
/// How packages are downloaded, cached and opened. Serialized, so the field initializers are only
/// defaults.
/// </summary>
[System.Serializable]
public class Setting_AssetBundleLoad
{
	/// <summary>
	/// How a character's package name is made from character_asset: Resource formats it with the
	/// model name, Character with the character name, None uses it as it stands.
	/// </summary>
	public enum FILE_SWITCH
	{
		None,
		Resource,
		Character,
	}
	public FILE_SWITCH FILE_SWITCH_AT_CHARA = FILE_SWITCH.None;

	public bool KEEP_CACHEFILE = true;
	public bool KEEP_NOCACHEFILE = false;
	public bool KEEPLINK_NOTUNLOAD = false;
	public float ASSETBUNDLE_DELETE_TIME = 60f;
	public float ASSETBUNDLE_CHECK_INTERVALTIME = 10f;

	public LoadAssetBundle.CreateFrom USING_ASSETBUNDLE_CREATEFROMTYPE = LoadAssetBundle.CreateFrom.NoEncrypt;
	public bool USING_DLFROM_WWW = false;
	public bool USING_OPENFROM_WWW = false;
	public LoaderSetting.AssetBundleDownloadTiming ASSETBUNDLE_DOWNLOAD_TIMING = LoaderSetting.AssetBundleDownloadTiming.LoginAtReady;
	public bool isLoginAtReady = true;
	public bool USE_HASH_OF_FILEPATH = true;
	public bool USE_BACKGROUNDLOAD_ONBOOT = true;
	public bool USING_ONETIME_CACHECLEAR = false;
	public float ClearWwwAssetCacheTime = 60f;
	public int AssetBundleOnErrorRetry = 3;

	public ThreadPriority PRIORITY_OF_WWW = ThreadPriority.Normal;
	public ThreadPriority PRIORITY_OF_LOCAL = ThreadPriority.Normal;
	public ThreadPriority PRIORITY_OF_CLEAR = ThreadPriority.Low;

	public bool USE_DOWNLOAD_MONITOR = false;
	/// <summary>
	/// Speed of the download gauge.
	/// </summary>
	public float gaugespeed = 1.0f;

	public string Builtin_Encryptkey = string.Empty;
	public string Builtin_Encryptnode = string.Empty;
}
