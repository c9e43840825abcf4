using UnityEngine;

/// <summary>
/// Inquiry screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherInquiry : LLState_Lobby_ChildBase<Lobby_OtherInquiry>
{
	public LLState_Lobby_OtherInquiry(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
