using UnityEngine;

/// <summary>
/// Special missions page of the mission list.
/// </summary>
public class LLState_Lobby_MissionListSpecial : LLState_Lobby_Base<Lobby_MissionListSpecial>
{
	public LLState_Lobby_MissionListSpecial(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
