/*
 * Lobby hint setting record with name, asset bundle, resource, url, trigger and two count fields,
 * plus its default loader.
 */
using UnityEngine;

public class LoadJsons_LobbyOtherHint : ILoadJsonUserDefault<LobbyOtherHint>{
}

[System.Serializable]
public class LobbyOtherHint : ISetting{
	public string name {get; set;}

	public string assetbundle {get; set;}
	public string resource {get; set;}

	public string url {get; set;}
	public string trigger {get; set;}
	public int scroll_on_count {get; set;}
	public int dummy_count {get; set;}
}
