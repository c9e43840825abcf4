using UnityEngine;

/// <summary>
/// Hint screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherHint : LLState_Lobby_ChildBase<Lobby_OtherHint>
{
	public LLState_Lobby_OtherHint(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
