/*
 * Declares a serializable lobby shop menu entry made of string fields, and a default loader
 * container typed to it that adds no behaviour.
 */
using System;
using LitJson;

/// <summary>
/// ロビーショップメニューデータコンテナ.
/// </summary>
public class LoadJsons_LobbyShopMenu : ILoadJsonUserDefault<LobbyShopMenu>{
	
}

/// <summary>
/// ロビーショップメニューデータ.
/// </summary>
[Serializable]
public class LobbyShopMenu : ISetting {
	public string name { get; set; }
	public string button_message { get; set; }
	public string label { get; set; }
	public string url { get; set; }
	public string trigger { get; set; }
	public string sprite_name { get; set; }
    public string itemnode { get; set; }
}
