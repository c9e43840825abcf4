using UnityEngine;

/// <summary>
/// Story missions page of the mission list.
/// </summary>
public class LLState_Lobby_MissionListStory : LLState_Lobby_Base<Lobby_MissionListStory>
{
	public LLState_Lobby_MissionListStory(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
