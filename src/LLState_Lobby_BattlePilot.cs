using UnityEngine;

/// <summary>
/// Pilot select of the battle tab.
/// </summary>
public class LLState_Lobby_BattlePilot : LLState_Lobby_Base<Lobby_BattlePilot>
{
	public LLState_Lobby_BattlePilot(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
