using UnityEngine;

/// <summary>
/// Social links screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherSocial : LLState_Lobby_ChildBase<Lobby_OtherSocial>
{
	public LLState_Lobby_OtherSocial(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
