/*
 * Sends the part id, quest id, play count and unit inventory id as the parameters of the
 * DebugQuestPlayData API call.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Records a quest as played count times with the unit inventory_id.
/// </summary>
public class LoadJsons_DebugQuestPlayData : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int part_id;
	public int quest_id;
	public int count;
	public int inventory_id;

	public override string getMyApiName() { return ApiTarget.Name.DebugQuestPlayData.ToString(); }

	/// <summary>
	/// Builds a new dictionary on each call, so the fields' values at that moment are what gets
	/// posted.
	/// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("part_id", part_id);
		param.Add("quest_id", quest_id);
		param.Add("count", count);
		param.Add("inventory_id", inventory_id);
		return param;
	}
}
