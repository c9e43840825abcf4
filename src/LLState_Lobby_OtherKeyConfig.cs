using UnityEngine;

/// <summary>
/// Key config screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherKeyConfig : LLState_Lobby_ChildBase<Lobby_OtherKeyConfig>
{
	public LLState_Lobby_OtherKeyConfig(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
