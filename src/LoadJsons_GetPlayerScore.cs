using System.Collections.Generic;
using LitJson;

/// <summary>
/// プレイヤースコア取得: the records of unit TelmerioId ("0" for all units). During a battle there
/// is no unit list to ask about, so the call is skipped and IsSkip set.
/// </summary>
public class LoadJsons_GetPlayerScore : ILoadJsonUserNlib<JsonData, PlayerScoreData>
{
	public string TelmerioId = "0";
	public bool IsSkip;

	public override string getMyApiName() { return ApiTarget.Name.GetPlayerScore.ToString(); }

	protected override bool accessCheck()
	{
		IsSkip = SingletonByMonoBehaviour<BattleSystemManager>.HasInstance();
		return !IsSkip;
	}

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("user_inventory_id", TelmerioId);
		return param;
	}
}
