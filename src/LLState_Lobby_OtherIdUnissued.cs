using UnityEngine;

/// <summary>
/// Takeover ID issue screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherIdUnissued : LLState_Lobby_ChildBase<Lobby_OtherIdUnissued>
{
	public LLState_Lobby_OtherIdUnissued(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
