/*
 * Reports violation statistics from a battle. It sends the rule id, or -1 when there is no
 * BattleConfig singleton, along with three counters read from the static BattleViolationStats when
 * the parameters are built.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// バトル中の違反行動をサーバーに通知する
/// </summary>
public class LoadJsons_SendViolationStats : ILoadJsonUserNlib<JsonData, JsonData>
{
	public LoadJsons_SendViolationStats()
	{
	}
	
	#region ILoadJson PublicMethod
	
	public override string getMyApiName ()
	{
		return ApiTarget.Name.SendViolationStats.ToString();
	}

	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var nd = new Dictionary<string, object>();
		// -1 stands in for the rule id when BattleConfig has no instance.
		nd.Add("rule_id", SingletonByMonoBehaviour<BattleConfig>.HasInstance() ? SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId : -1);
		nd.Add("max_standing_time", BattleViolationStats.MaxStandingTime);
		nd.Add("standing_violation_count", BattleViolationStats.StandingViolationCount);
		nd.Add("suspend_count", BattleViolationStats.SuspendCount);
		return nd;
	}

	#endregion ILoadJson PublicMethod
}
