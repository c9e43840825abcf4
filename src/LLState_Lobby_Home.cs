using System;
using UnityEngine;

/// <summary>
/// Home tab of the lobby, shown first. Its sub-screens open from the home buttons.
/// </summary>
public class LLState_Lobby_Home : LLState_Lobby_Base<Lobby_Home>
{
	private ILocationLoaderOnState[] states = new ILocationLoaderOnState[]{
		new LLState_Lobby_BattleRecord(false)
		,new LLState_Lobby_FriendMenu(false)
		,new LLState_Lobby_PresentBox(false)
	};

	public Type currentLobbyState{get;set;}

	public LLState_Lobby_Home(bool startup_setactive = false) : base(startup_setactive)
	{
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
