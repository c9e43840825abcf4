using UnityEngine;

/// <summary>
/// Item list of the other menu.
/// </summary>
public class LLState_Lobby_OtherItem : LLState_Lobby_ChildBase<Lobby_OtherItem>
{
	public LLState_Lobby_OtherItem(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
