using System;
using UnityEngine;

/// <summary>
/// Mission list of the lobby with its three pages.
/// </summary>
public class LLState_Lobby_MissionList : LLState_Lobby_Base<Lobby_MissionList>
{
	private ILocationLoaderOnState[] states = new ILocationLoaderOnState[]{
		new LLState_Lobby_MissionListNormal(false)
		,new LLState_Lobby_MissionListSpecial(false)
		,new LLState_Lobby_MissionListStory(false)
	};

	public Type currentLobbyState{get;set;}

	public bool requestList = false;

	public LLState_Lobby_MissionList(bool startup_setactive = false) : base(startup_setactive)
	{
	}

	/// <summary>
	/// Raised on every activation so the mission list fetches its list again.
	/// </summary>
	public override void callActive(){
		requestList = true;
		base.callActive();
	}

	public override ILocationLoaderOnState[] subStateArray()
	{
		return states;
	}

	public override void changeSubState(Type t)
	{
		changeLobbyState(t);
	}

	/// <summary>
	/// The target is added to the frame on first use, set to show once loaded, and shown; of the
	/// others, hidden ones are removed and shown ones are hidden.
	/// </summary>
	public void changeLobbyState(Type t)
	{
		foreach (var state in states) {
			if (LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance(state.GetType()) == null) {
				if (state.GetType() == t) {
					currentLobbyState = t;
					state.SetConstructor(true);
					BackGroundFrame.additive_state = state;
					state.callActive();
				}
			} else {
				if (state.GetType() == t) {
					currentLobbyState = t;
					state.callActive();
				} else if (!state.isActive()) {
					LocationEntityBase<BackGroundFrame>.RemoveLocation(state);
				} else {
					state.callNonActive();
				}
			}
		}
	}
}
