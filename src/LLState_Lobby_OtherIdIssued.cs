using UnityEngine;

/// <summary>
/// Issued takeover ID screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherIdIssued : LLState_Lobby_ChildBase<Lobby_OtherIdIssued>
{
	public LLState_Lobby_OtherIdIssued(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
