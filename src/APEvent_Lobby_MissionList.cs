/*
 * Switches between the normal, limited and story mission tabs. Each switch hides the user profile
 * parameters and sends the footer "OUT". Every tab installs a back action that returns to the
 * mission list state, sending the footer "IN" first when IsFooterBackAndHomeOnly is true.
 */
using UnityEngine;

internal class APEvent_Lobby_MissionList : APEvent_Lobby_ChildBase
{
	// 通常タブ
	private void MissionList_Select_Normal()
	{
		Debug.Log("APEvent_Lobby_MissionList.MissionList_Select_Normal");
		changeState(typeof(LLState_Lobby_MissionListNormal));
		ParameterUserProfile.SetVisibilty(false);
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		// Only the normal and limited tabs set a read flag; the story tab sets none.
		LobbyFooterController.SaveWorkMissionNormalRead = true;
		changeMissionBackButton();
	}
	
	// 期間限定タブ
	private void MissionList_Select_Special()
	{
		Debug.Log("APEvent_Lobby_MissionList.MissionList_Select_Special");
		changeState(typeof(LLState_Lobby_MissionListSpecial));
		ParameterUserProfile.SetVisibilty(false);
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		LobbyFooterController.SaveWorkMissionLimitRead = true;
		changeMissionBackButton();
	}

	// ストーリータブ
	private void MissionList_Select_Story()
	{
		Debug.Log("APEvent_Lobby_MissionList.MissionList_Select_Story");
		changeState(typeof(LLState_Lobby_MissionListStory));
		ParameterUserProfile.SetVisibilty(false);
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeMissionBackButton();
	}

	/// <summary>
	/// Called last in each tab handler, after the state and footer changes.
	/// </summary>
	public void changeMissionBackButton(){
		SetBackButtonAction(() => {
			OnBackButtonMission();
		});
	}
	
	public void OnBackButtonMission()
	{
		Debug.Log("call APEvent_Lobby_Shop OnBackButtonShop {0}", GetType());
		if(LobbyFooterController.IsFooterBackAndHomeOnly()){
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		}
		changeState(typeof(LLState_Lobby_MissionList));
	}

}
