using UnityEngine;

/// <summary>
/// Battle record screen, opened from home.
/// </summary>
public class LLState_Lobby_BattleRecord : LLState_Lobby_Base<Lobby_BattleRecord>
{
	public LLState_Lobby_BattleRecord(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
