using UnityEngine;

/// <summary>
/// Nickname change screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherNameModify : LLState_Lobby_ChildBase<Lobby_OtherNameModify>
{
	public LLState_Lobby_OtherNameModify(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
