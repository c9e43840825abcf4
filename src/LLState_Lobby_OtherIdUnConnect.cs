using UnityEngine;

/// <summary>
/// Account link screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherIdUnConnect : LLState_Lobby_ChildBase<Lobby_OtherIdUnConnect>
{
	public LLState_Lobby_OtherIdUnConnect(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
