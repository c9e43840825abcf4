/// <summary>
/// Debug switches; LoaderSetting reads them only in debug builds.
/// </summary>
[System.Serializable]
public class Setting_Debug_Flags
{
	/// <summary>
	/// Every bool here starts false, the string empty and the number zero; the class is
	/// serializable, so these initializers are only defaults that stored values can replace.
	/// </summary>
	public bool Debug_Api_Custom_Use = false;
	public bool Debug_Excep_GetResourceDownloadSignedUrl = false;
	public bool Debug_Excep_AssetBundleList = false;
	public bool Debug_Excep_AssetBundle_Cache = false;
	public bool Debug_Excep_FACTORYPREFAB = false;
	public bool Debug_Accept_AssetBundle_Error = false;

	public string Debug_Lobby_Awakestate = string.Empty;
	public int Debug_Lobby_Awakestate_DungeonType = 0;
	public bool Debug_Use_Lobby_Awakestate = false;
	public bool Debug_Use_DummyBattleStage = false;
}
