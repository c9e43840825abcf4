using UnityEngine;

/// <summary>
/// Recruit list of the battle tab.
/// </summary>
public class LLState_Lobby_BattleLists : LLState_Lobby_Base<Lobby_BattleLists>
{
	public LLState_Lobby_BattleLists(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
