using UnityEngine;

/// <summary>
/// Normal missions page of the mission list.
/// </summary>
public class LLState_Lobby_MissionListNormal : LLState_Lobby_Base<Lobby_MissionListNormal>
{
	public LLState_Lobby_MissionListNormal(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
