/*
 * Friend notice page state; each callActive sets requestList to true before running the base
 * activation.
 */
using UnityEngine;


public class LLState_Lobby_FriendNotice : LLState_Lobby_ChildBase<Lobby_FriendNotice>
{
	public bool requestList = false;

	public LLState_Lobby_FriendNotice (bool startup_setactive = false) : base(startup_setactive)
	{
	}

	public override void callActive(){
		requestList = true;
		base.callActive ();
	}
}
