/*
 * Friend list page state; each callActive sets requestList to true before running the base
 * activation.
 */
using UnityEngine;


public class LLState_Lobby_FriendList : LLState_Lobby_ChildBase<Lobby_FriendList>
{
	public bool requestList = false;

	public LLState_Lobby_FriendList (bool startup_setactive = false) : base(startup_setactive)
	{
	}

	public override void callActive(){
		requestList = true;
		base.callActive ();
	}
}
