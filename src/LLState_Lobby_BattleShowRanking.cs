using UnityEngine;

/// <summary>
/// Ranking of the battle tab.
/// </summary>
public class LLState_Lobby_BattleShowRanking : LLState_Lobby_Base<Lobby_BattleShowRanking>
{
	public LLState_Lobby_BattleShowRanking(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
