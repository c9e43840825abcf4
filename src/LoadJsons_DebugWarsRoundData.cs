/*
 * Posts one value, round, to the DebugWarsRoundData API and reads the reply as untyped json rows.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Sets the current round of the wars.
/// </summary>
public class LoadJsons_DebugWarsRoundData : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int round;

	public override string getMyApiName() { return ApiTarget.Name.DebugWarsRoundData.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// The round is sent as set, 0 by default; nothing here checks its range.
		param.Add("round", round);
		return param;
	}
}
