using UnityEngine;

/// <summary>
/// Title (degree) screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherDegree : LLState_Lobby_ChildBase<Lobby_OtherDegree>
{
	public LLState_Lobby_OtherDegree(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
