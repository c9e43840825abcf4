using System.Collections.Generic;
using LitJson;

/// <summary>
/// ポイント変更: adds set_paid to the paid points and set_rare to the rare points (negative takes away).
/// </summary>
public class LoadJsons_SetPoint : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int set_paid;
	public int set_rare;

	public override string getMyApiName() { return ApiTarget.Name.SetPoint.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("set_paid", set_paid);
		param.Add("set_rare", set_rare);
		return param;
	}
}
