using UnityEngine;

/// <summary>
/// Stage select of the battle tab.
/// </summary>
public class LLState_Lobby_BattleStageSelect : LLState_Lobby_Base<Lobby_BattleStageSelect>
{
	public LLState_Lobby_BattleStageSelect(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
