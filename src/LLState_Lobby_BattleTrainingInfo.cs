using UnityEngine;

/// <summary>
/// Training overview of the battle tab.
/// </summary>
public class LLState_Lobby_BattleTrainingInfo : LLState_Lobby_Base<Lobby_BattleTrainingInfo>
{
	public LLState_Lobby_BattleTrainingInfo(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
