using LitJson;

/// <summary>
/// Reply of LoadJsons_GetShopItemList.
/// </summary>
public class JsonData_ShopItemData : JsonData
{
}
