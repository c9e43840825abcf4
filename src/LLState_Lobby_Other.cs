using System;
using UnityEngine;

/// <summary>
/// Other menu of the lobby. Each menu entry opens one of its sub-screens, and back from them returns here.
/// </summary>
public class LLState_Lobby_Other : LLState_Lobby_Base<Lobby_Other>
{
	private ILocationLoaderOnState[] states = new ILocationLoaderOnState[]{
		new LLState_Lobby_OtherItem(false)
		,new LLState_Lobby_OtherCatalog(false)
		,new LLState_Lobby_OtherTicket(false)
		,new LLState_Lobby_OtherUpGrade(false)
		,new LLState_Lobby_OtherInquiry(false)
		,new LLState_Lobby_OtherHint(false)
		,new LLState_Lobby_OtherSocial(false)
		,new LLState_Lobby_OtherIdIssued(false)
		,new LLState_Lobby_OtherIdUnissued(false)
		,new LLState_Lobby_OtherIdConnect(false)
		,new LLState_Lobby_OtherIdUnConnect(false)
		,new LLState_Lobby_OtherIdResult(false)
		,new LLState_Lobby_OtherMissionListStory(false)
		,new LLState_Lobby_OtherNameModify(false)
		,new LLState_Lobby_OtherSettings(false)
		,new LLState_Lobby_OtherKeyConfig(false)
		,new LLState_Lobby_OtherStampSetting(false)
		,new LLState_Lobby_OtherDegree(false)
		,new LLState_Lobby_OtherDebug(false)
		,new LLState_Lobby_OtherTwitter(false)
	};

	public Type currentLobbyState{get;set;}

	public LLState_Lobby_Other(bool startup_setactive = false) : base(startup_setactive)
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
