using UnityEngine;

/// <summary>
/// Gacha tab of the lobby. The result screen is added on its own by the gacha executor.
/// </summary>
public class LLState_Lobby_Gasha : LLState_Lobby_Base<Lobby_Gasha>
{
	public LLState_Lobby_Gasha(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
