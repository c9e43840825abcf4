/// <summary>
/// TrnMonsterのデータクラス
/// </summary>
public class JsonData_TrnMonster : LitJson.JsonData
{
	/// <summary>
	/// An explicit empty constructor that adds nothing to LitJson.JsonData's default construction.
	/// </summary>
	public JsonData_TrnMonster()
	{
	}
}
