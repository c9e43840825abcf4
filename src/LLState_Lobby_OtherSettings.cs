using UnityEngine;

/// <summary>
/// Settings screen of the other menu.
/// </summary>
public class LLState_Lobby_OtherSettings : LLState_Lobby_ChildBase<Lobby_OtherSettings>
{
	/// <summary>
	/// Set when the settings are opened from a battle; the battle variant of the screen is loaded.
	/// </summary>
	public bool OnBattle;

	public LLState_Lobby_OtherSettings(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
