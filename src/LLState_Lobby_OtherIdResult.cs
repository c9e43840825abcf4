using UnityEngine;

/// <summary>
/// Screen showing the takeover ID just issued.
/// </summary>
public class LLState_Lobby_OtherIdResult : LLState_Lobby_ChildBase<Lobby_OtherIdResult>
{
	public LLState_Lobby_OtherIdResult(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
