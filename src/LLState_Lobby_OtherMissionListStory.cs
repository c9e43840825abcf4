using UnityEngine;

/// <summary>
/// Story list of the other menu.
/// </summary>
public class LLState_Lobby_OtherMissionListStory : LLState_Lobby_ChildBase<Lobby_OtherMissionListStory>
{
	public LLState_Lobby_OtherMissionListStory(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
