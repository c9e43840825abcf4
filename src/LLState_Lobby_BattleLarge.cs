using UnityEngine;

/// <summary>
/// Battle start screen of the battle tab.
/// </summary>
public class LLState_Lobby_BattleLarge : LLState_Lobby_Base<Lobby_BattleLarge>
{
	public LLState_Lobby_BattleLarge(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
