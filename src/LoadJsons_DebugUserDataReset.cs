using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Resets part of the user data; type picks which (1 missions, 2 event missions, ...).
/// </summary>
public class LoadJsons_DebugUserDataReset : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int type;

	public override string getMyApiName() { return ApiTarget.Name.DebugUserDataReset.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("type", type);
		return param;
	}
}
