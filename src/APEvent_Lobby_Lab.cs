/*
 * Routes the lab menu's buttons to the lab states, and before every state switch except Help it
 * sends the profile bar and footer "OUT". The three parts buttons all enter LLState_Lobby_LabEquip
 * and tell it apart by the static SceneKind and CameraAdjustType set on LabEquipParts. Help locks
 * the footer, waits for any running player guide to finish, and then opens the lab guide, which
 * unlocks the footer when done.
 */
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ロビーメニューシーン用プレイヤーイベント
/// </summary>
class APEvent_Lobby_Lab : APEvent_Lobby_ChildBase
{
	private void Event_Select_Equip()
	{
		changeState( typeof(LLState_Lobby_LabEquip) );

		// The scene kind and camera type are set after the changeState call; equipment uses camera
		// type 1, while sale and parts upgrade use 2.
		LabEquipParts.SceneKind = LabEquipParts.SceneProcessKind.Equipment;
		LabEquipParts.CameraAdjustType = 1;

		ParameterUserProfile.instance.ChangeParametor( "OUT" );
		SystemBase<LobbyFooterController>.Instance.ChangeParametor( "OUT" );
	}

	private void Event_Select_Sale()
	{
		changeState( typeof(LLState_Lobby_LabEquip) );
		LabEquipParts.SceneKind = LabEquipParts.SceneProcessKind.Sale;
		LabEquipParts.CameraAdjustType = 2;

		ParameterUserProfile.instance.ChangeParametor( "OUT" );
		SystemBase<LobbyFooterController>.Instance.ChangeParametor( "OUT" );
	}

	private void Event_Select_PartsUpgrade()
	{
		changeState( typeof(LLState_Lobby_LabEquip) );
		LabEquipParts.SceneKind = LabEquipParts.SceneProcessKind.PartsUpgrade;
		LabEquipParts.CameraAdjustType = 2;
		
		ParameterUserProfile.instance.ChangeParametor( "OUT" );
		SystemBase<LobbyFooterController>.Instance.ChangeParametor( "OUT" );
	}

	private void Event_Select_Level()
	{
        Debug.Log( "APEvent_Lobby_Lab.Event_Select_Level" );
		changeState( typeof(LLState_Lobby_LabTelmerioLevelUp) );
		ParameterUserProfile.instance.ChangeParametor( "OUT" );
		SystemBase<LobbyFooterController>.Instance.ChangeParametor( "OUT" );
    }

	private void Event_Select_Upgrade()
	{
        Debug.Log( "APEvent_Lobby_Lab.Event_Select_Upgrade" );
		changeState( typeof(LLState_Lobby_LabTelmerioUpgrade) );
		ParameterUserProfile.instance.ChangeParametor( "OUT" );
		SystemBase<LobbyFooterController>.Instance.ChangeParametor( "OUT" );
    }

	private void Event_Select_Attachment()
	{
        Debug.Log( "APEvent_Lobby_Lab.Event_Select_Attachment" );
		changeState( typeof(LLState_Lobby_LabTelmerioAttachment) );
		ParameterUserProfile.instance.ChangeParametor( "OUT" );
		SystemBase<LobbyFooterController>.Instance.ChangeParametor( "OUT" );
    }

	private void Event_Select_Help()
	{
		// ガイドブックを開ける
		SystemBase<LobbyFooterController>.Instance.ExecuteLock();
		// Unlocks the footer; it is passed to the guide, or run at once when there is no coroutine
		// root.
		Action action = () => {
			SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
		};
		IEnumerator enumerator = Coroutine_CallActive_GuideWait(action);

		// Without a CorutineRoot the guide is never opened, and the footer is unlocked right away
		// so it does not stay locked.
		if (PlayerGuide.CorutineRoot)
		{
			PlayerGuide.CorutineRoot.StartCoroutine(enumerator);
		}
		else
		{
			action();
		}
	}

	private IEnumerator Coroutine_CallActive_GuideWait(Action action)
	{
		string guideName = ".PGuide_Lab";

		if(guideName == null)
		{
			yield break;
		}

		if(string.IsNullOrEmpty(guideName))
		{
			yield break;
		}

		// Yields each frame while another player guide is running, so the lab guide never starts
		// on top of it.
		while(APEvent_PlayerGuide.IsPlayerGuideExec())
		{
			yield return true;
		}

		// Opens the lab guide and passes the unlock action for it to run.
		APEvent_PlayerGuide.OnPlayerGuide(guideName, true, action, true);
	}
}
