using UnityEngine;

/// <summary>
/// Linked account screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherIdConnect : LLState_Lobby_ChildBase<Lobby_OtherIdConnect>
{
	public LLState_Lobby_OtherIdConnect(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
