/*
 * Friend search page state; it adds nothing to the child state base.
 */
using UnityEngine;


public class LLState_Lobby_FriendSearch : LLState_Lobby_ChildBase<Lobby_FriendSearch>
{

	public LLState_Lobby_FriendSearch (bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
