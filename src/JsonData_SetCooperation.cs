/// <summary>
/// SetCooperationのデータクラス
/// </summary>
public class JsonData_SetCooperation : LitJson.JsonData
{
	/// <summary>
	/// An explicit empty constructor that adds nothing to LitJson.JsonData's default construction.
	/// </summary>
	public JsonData_SetCooperation()
	{
	}
}
