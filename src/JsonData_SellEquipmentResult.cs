/// <summary>
/// SellEquipmentの結果jsonデータクラス
/// </summary>
public class JsonData_SellEquipmentResult : LitJson.JsonData
{
}
