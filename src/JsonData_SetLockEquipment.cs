/// <summary>
/// SetLockEquipmentのデータクラス
/// </summary>
public class JsonData_SetLockEquipment : LitJson.JsonData
{
	/// <summary>
	/// An explicit empty constructor that adds nothing to LitJson.JsonData's default construction.
	/// </summary>
	public JsonData_SetLockEquipment()
	{
	}
}
