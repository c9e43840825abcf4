using UnityEngine;

/// <summary>
/// Present box screen, opened from home.
/// </summary>
public class LLState_Lobby_PresentBox : LLState_Lobby_Base<Lobby_PresentBox>
{
	public LLState_Lobby_PresentBox(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
