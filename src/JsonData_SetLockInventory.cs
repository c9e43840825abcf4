/// <summary>
/// SetLockInventoryのデータクラス
/// </summary>
public class JsonData_SetLockInventory : LitJson.JsonData
{
	/// <summary>
	/// An explicit empty constructor that adds nothing to LitJson.JsonData's default construction.
	/// </summary>
	public JsonData_SetLockInventory()
	{
	}
}
