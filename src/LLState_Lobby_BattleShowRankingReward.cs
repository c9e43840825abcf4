using UnityEngine;

/// <summary>
/// Past ranking rewards of the battle tab.
/// </summary>
public class LLState_Lobby_BattleShowRankingReward : LLState_Lobby_Base<Lobby_BattleShowRankingReward>
{
	public LLState_Lobby_BattleShowRankingReward(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
