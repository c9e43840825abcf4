using UnityEngine;

/// <summary>
/// Debug menu of the other menu.
/// </summary>
public class LLState_Lobby_OtherDebug : LLState_Lobby_ChildBase<Lobby_OtherDebug>
{
	public LLState_Lobby_OtherDebug(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
