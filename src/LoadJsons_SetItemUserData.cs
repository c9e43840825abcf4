using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Sets how many of an item the player owns.
/// </summary>
public class LoadJsons_SetItemUserData : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int item_id;
	public int num;

	public override string getMyApiName() { return ApiTarget.Name.SetItemUserData.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("item_id", item_id);
		param.Add("num", num);
		return param;
	}
}
