using UnityEngine;

/// <summary>
/// Matching (venue) select of the battle tab.
/// </summary>
public class LLState_Lobby_BattleMatchingSelect : LLState_Lobby_Base<Lobby_BattleMatchingSelect>
{
	public LLState_Lobby_BattleMatchingSelect(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
