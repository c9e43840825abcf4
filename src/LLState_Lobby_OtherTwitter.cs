/*
 * Lobby child state for Lobby_OtherTwitter, with LLState_Lobby_Other as its parent state.
 */
using UnityEngine;

public class LLState_Lobby_OtherTwitter : LLState_Lobby_ChildBase<Lobby_OtherTwitter>
{
	public LLState_Lobby_OtherTwitter(bool startup_setactive = false) : base(startup_setactive)
	{
		parentState = typeof(LLState_Lobby_Other);
	}
}
