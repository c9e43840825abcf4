using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Moves the date the login bonus was last received back, so it can be received again.
/// </summary>
public class LoadJsons_DebugChangeLastLoginBonusDate : ILoadJsonUserNlib<JsonData, JsonData>
{

	public override string getMyApiName() { return ApiTarget.Name.ChangeLastLoginBonusDate.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}
}
