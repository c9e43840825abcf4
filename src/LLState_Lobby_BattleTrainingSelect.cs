using UnityEngine;

/// <summary>
/// Training stage select of the battle tab.
/// </summary>
public class LLState_Lobby_BattleTrainingSelect : LLState_Lobby_Base<Lobby_BattleTrainingSelect>
{
	public LLState_Lobby_BattleTrainingSelect(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
