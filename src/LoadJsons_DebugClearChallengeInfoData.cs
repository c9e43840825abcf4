/*
 * Posts an empty parameter set to the ClearChallengeInfoData API and reads the reply as untyped
 * json rows.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Resets the quest challenge counts.
/// </summary>
public class LoadJsons_DebugClearChallengeInfoData : ILoadJsonUserNlib<JsonData, JsonData>
{

	public override string getMyApiName() { return ApiTarget.Name.ClearChallengeInfoData.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		// An empty dictionary is built on each call, never null.
		Dictionary<string, object> param = new Dictionary<string, object>();
		return param;
	}
}
