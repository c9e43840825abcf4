using UnityEngine;

/// <summary>
/// Stamp setting screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherStampSetting : LLState_Lobby_ChildBase<Lobby_OtherStampSetting>
{
	public LLState_Lobby_OtherStampSetting(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
