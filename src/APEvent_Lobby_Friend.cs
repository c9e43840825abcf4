/*
 * Lobby friend-menu event handlers: each Event_Select_ method switches the lobby to one friend
 * page state, or back to LLState_Lobby_Other, through the static changeState, always passing true.
 */
using UnityEngine;

internal class APEvent_Lobby_Friend : APEvent_Lobby_ChildBase {

	public APEvent_Lobby_Friend() {
	}
	private void Event_Select_List(){
		APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_FriendList), true);
	}
	private void Event_Select_Notice(){
		APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_FriendNotice), true);
	}
	private void Event_Select_Search(){
		APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_FriendSearch), true);
	}
	private void Event_Select_Invite(){
		APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_FriendInvite), true);
	}
	private void Event_Select_Back(){
		APEvent_Lobby_ChildBase.changeState (typeof(LLState_Lobby_Other), true);
	}
	
}
