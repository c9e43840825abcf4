/*
 * Invite page state; each callActive sets requestData to true before running the base activation.
 */
using UnityEngine;


public class LLState_Lobby_FriendInvite : LLState_Lobby_ChildBase<Lobby_FriendInvite>
{
	public bool requestData = false;

	public LLState_Lobby_FriendInvite (bool startup_setactive = false) : base(startup_setactive)
	{
	}

	public override void callActive(){
		requestData = true;
		base.callActive ();
	}
}
