using UnityEngine;

/// <summary>
/// Event battle details of the battle tab.
/// </summary>
public class LLState_Lobby_BattleEventInfo : LLState_Lobby_Base<Lobby_BattleEventInfo>
{
	public LLState_Lobby_BattleEventInfo(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
