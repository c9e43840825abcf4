using System.Collections.Generic;
using LitJson;

/// <summary>
/// Puts count of an item (category, item_id) in the present box as a compensation.
/// </summary>
public class LoadJsons_SetCompensatePresent : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int category;
	public int item_id;
	public int count;

	public override string getMyApiName() { return ApiTarget.Name.SetCompensatePresent.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("category", category);
		param.Add("item_id", item_id);
		param.Add("count", count);
		return param;
	}
}
