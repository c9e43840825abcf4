/*
 * Friend menu lobby state that owns the four friend sub-page states and switches among them.
 * changeSubState forwards to changeLobbyState, which activates the requested page and records its
 * type in currentLobbyState.
 */
using System;
using UnityEngine;


public class LLState_Lobby_Friend : LLState_Lobby_Base<Lobby_Friend>
{
	//１．追加するStateクラスを宣言
	private ILocationLoaderOnState[] states = new ILocationLoaderOnState[]{
		//２．ステートクラス追加
		new LLState_Lobby_FriendList(false),
		new LLState_Lobby_FriendNotice(false),
		new LLState_Lobby_FriendSearch(false),
		new LLState_Lobby_FriendInvite(false)
	};

	//現在のLobbyというかページのステートを
	//マネージする変数
	public Type currentLobbyState{get;set;}


	public LLState_Lobby_Friend (bool startup_setactive = false) : base(startup_setactive)
	{
	}



	public override ILocationLoaderOnState[] subStateArray()
	{
		return states;
	}

	public override void changeSubState (Type t)
	{
		changeLobbyState (t);
	}

	public void changeLobbyState(Type t){

		foreach (var state in states) {
			// A page not yet added to BackGroundFrame is attached through additive_state only when
			// it is the target; other unadded pages are skipped.
			if(LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance (state.GetType()) == null){
				if(state.GetType() == t){
					currentLobbyState = t;
					BackGroundFrame.additive_state = state;
					state.callActive ();
				}
			}else{
				if(state.GetType() == t){
					currentLobbyState = t;
					state.callActive ();
				}else{
					// An added page that is not the target is removed if it is already inactive,
					// otherwise only deactivated. An active page is therefore removed only on a
					// later switch that finds it inactive.
					if(!state.isActive()){
						LocationEntityBase<BackGroundFrame>.RemoveLocation(state);
					}else{
						state.callNonActive ();
					}
				}
			}
		}
	}
}
