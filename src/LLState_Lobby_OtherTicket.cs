using UnityEngine;

/// <summary>
/// Ticket list of the other menu.
/// </summary>
public class LLState_Lobby_OtherTicket : LLState_Lobby_ChildBase<Lobby_OtherTicket>
{
	public LLState_Lobby_OtherTicket(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
