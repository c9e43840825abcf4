using UnityEngine;

/// <summary>
/// View tab of the lobby, where the character is shown alone.
/// </summary>
public class LLState_Lobby_View : LLState_Lobby_Base<Lobby_View>
{
	public LLState_Lobby_View(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
