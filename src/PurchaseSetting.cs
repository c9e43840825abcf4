using System;

/// <summary>
/// 購入設定データコンテナ
/// </summary>
public class LoadJsons_PurchaseSetting : ILoadJsonUserDefault<PurchaseSetting>{
	/// <summary>
	/// 取得.
	/// </summary>
	public PurchaseSetting GetSetting() {
		return Get<PurchaseSetting>("0");
	}
}

/// <summary>
/// 購入設定データ.
/// </summary>
[Serializable]
public class PurchaseSetting : ISetting {
	/// <summary>
	/// Purchase caps read as a single record under key "0"; the tier limits share their names with
	/// those in LobbyShopSetting.
	/// </summary>
	public int max_paid_point { get; set; }
	public int paid_limit_tier1 { get; set; }
	public int paid_limit_tier2 { get; set; }
}
