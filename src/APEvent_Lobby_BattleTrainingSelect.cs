/*
 * Handles the training stage list. Choosing a stage either opens the training info screen or, for
 * adventure stages, plays a story sequence with the lobby cameras switched off. When that sequence
 * ends, a callback restores cameras and sound, reports the training end and returns to this list.
 * Both paths set the footer to OUT, route back to OnBackButtonBattle and record the stage in
 * Lobby_TrainingBattleConfig.
 */
using System;
using UnityEngine;

public class APEvent_Lobby_BattleTrainingSelect : APEvent_Lobby_ChildBase
{
	private GameObject _CameraAnim;

	private GameObject _Camera3D;

	private GameObject _CameraPop;

	/// <summary>
	/// Each camera is found by path on first use and cached. While a camera is still not found, the
	/// lookup is retried on every call, and a missing camera is skipped.
	/// </summary>
	private void ChangeActiveByCameraObject(bool active)
	{
		if (_CameraAnim == null)
		{
			_CameraAnim = GameObject.Find("Camera_anim/Camera");
		}
		if (_CameraAnim != null)
		{
			_CameraAnim.SetActive(active);
		}
		if (_Camera3D == null)
		{
			_Camera3D = GameObject.Find("UILayerAndCamera/Camera_3D");
		}
		if (_Camera3D != null)
		{
			_Camera3D.SetActive(active);
		}
		if (_CameraPop == null)
		{
			_CameraPop = GameObject.Find("UILayerAndCamera/Camera_pop");
		}
		if (_CameraPop != null)
		{
			_CameraPop.SetActive(active);
		}
	}

	public void Event_Select_Stage(string stageIndex, bool adventurePart)
	{
		LLState_VSequence sequenceState;
		if (adventurePart)
		{
			ChangeActiveByCameraObject(false);
			// While the other cameras are off, an AudioListener is added to the 2D UI camera; the
			// completion callback removes it again if the camera still exists.
			GameObject cam2d = GameObject.Find("UILayerAndCamera/Camera");
			if (cam2d != null)
			{
				cam2d.AddComponent<AudioListener>();
			}
			LocationEntityBase<Lobby>.getInstance().StopPlayBattleSettingSound();
			// The training id is read from the stage data as a string and parsed back to an int
			// for the end-training request.
			string trainingId = ILoadJsonUserNlib<LitJson.JsonData, TrainingStageData>.GetInstance().Get(stageIndex).trainingId.ToString();
			Action action = delegate
			{
				ChangeActiveByCameraObject(true);
				if (cam2d)
				{
					cam2d.RemoveComponentImmediate<AudioListener>();
				}
				SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f, null, null);
				LocationEntityBase<Lobby>.getInstance().StartPlayBattleSettingSound();
				// The end-training loader gets the training id and End_Status 1, and the clear
				// marker under this object is shown before the list state is re-entered.
				LoadJsons_EndTraining endTraining = LocationEntityBase<Lobby>.getInstance().gameObject.ReAddingComponent<LoadJsons_EndTraining>();
				endTraining.Training_Id = int.Parse(trainingId);
				endTraining.End_Status = 1;
				this.FindDeep("clear", true).SetActive(true);
				changeState(typeof(LLState_Lobby_BattleTrainingSelect), true);
			};
			string sequenceId = TutorialAdventureSettingGetter.GetTutorialAdventureSetting(trainingId).sequenceId;
			sequenceState = new LLState_VSequence(sequenceId, action, null);
			// The sequence is not entered through changeState; it is handed to BackGroundFrame as
			// its additive state while the BGM stops over one second.
			BackGroundFrame.additive_state = sequenceState;
			SystemBase<AudioManager2>.Instance.StopBGM(1f);
		}
		else
		{
			changeState(typeof(LLState_Lobby_BattleTrainingInfo), true);
		}
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		SetBackButtonAction(delegate
		{
			OnBackButtonBattle();
		}, true);
		SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.Instance.SelecteTrainingStage(stageIndex);
	}

	public void OnBackButtonBattle()
	{
		Debug.Log("call APEvent_Lobby_BattleTrainingSelect OnBackButtonShop {0}", new object[] { GetType() });
        if (!LobbyFooterController.IsFooterBackAndHomeOnly())
        {
            SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
        }
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowCharacter();
		changeState(typeof(LLState_Lobby_BattleTrainingSelect), true);
	}

    private void Attach_ButtonList(VALVORIASendMessageTelegram args)
    {
        LocationEntityBase<Lobby_BattleTrainingSelect>.getInstance()._ButtonRoot = args.gameObject;
        LocationEntityBase<Lobby_BattleTrainingSelect>.getInstance().InitializeButtonEvent();
    }
}
