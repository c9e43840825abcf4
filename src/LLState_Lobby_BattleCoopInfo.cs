using UnityEngine;

/// <summary>
/// Co-op recruit details of the battle tab.
/// </summary>
public class LLState_Lobby_BattleCoopInfo : LLState_Lobby_Base<Lobby_BattleCoopInfo>
{
	public LLState_Lobby_BattleCoopInfo(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
