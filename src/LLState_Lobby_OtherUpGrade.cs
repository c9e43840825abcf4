using UnityEngine;

/// <summary>
/// Upgrade screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherUpGrade : LLState_Lobby_ChildBase<Lobby_OtherUpGrade>
{
	public LLState_Lobby_OtherUpGrade(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
