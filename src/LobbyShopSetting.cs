/*
 * Declares a record of four integer lobby shop settings, and its loader container, whose
 * GetSetting returns the entry stored under key "0".
 */
using System;

/// <summary>
/// ロビーショップ設定データコンテナ
/// </summary>
public class LoadJsons_LobbyShopSetting : ILoadJsonUserDefault<LobbyShopSetting>{
	/// <summary>
	/// 取得.
	/// </summary>
	public LobbyShopSetting GetSetting() {
		return Get<LobbyShopSetting>("0");
	}
}

/// <summary>
/// ロビーショップ設定データ.
/// </summary>
[Serializable]
public class LobbyShopSetting : ISetting {
	public int add_inventory { get; set; }
	public int max_inventory { get; set; }
	public int paid_limit_tier1 { get; set; }
	public int paid_limit_tier2 { get; set; }
}
