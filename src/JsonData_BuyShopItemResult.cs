using LitJson;

/// <summary>
/// Jsonデータの<see cref="BuyShopItemResult"/>クラスです
/// </summary>
public class JsonData_BuyShopItemResult : JsonData { }


/// <summary>
/// Jsonデータから<see cref="BuyShopItemResult"/>クラスを作ります
/// </summary>
public class BuyShopItemResultGetter : ISettingGetter<BuyShopItemResult>
{

}
