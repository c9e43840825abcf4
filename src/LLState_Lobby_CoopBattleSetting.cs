using UnityEngine;

/// <summary>
/// Co-op battle preparation of the battle tab.
/// </summary>
public class LLState_Lobby_CoopBattleSetting : LLState_Lobby_Base<Lobby_CoopBattleSetting>
{
	public LLState_Lobby_CoopBattleSetting(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
