using UnityEngine;

/// <summary>
/// Friend menu screen, opened from home.
/// </summary>
public class LLState_Lobby_FriendMenu : LLState_Lobby_Base<Lobby_FriendMenu>
{
	public LLState_Lobby_FriendMenu(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
