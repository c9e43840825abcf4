/// <summary>
/// SellInventoryの結果jsonデータクラス
/// </summary>
public class JsonData_SellInventoryResult : LitJson.JsonData
{
}
