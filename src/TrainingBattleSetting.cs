/*
 * Prepares the lobby for a training battle each time the object wakes or is enabled. OnEnable
 * moves the camera root and switches the location. Both Awake and OnEnable start two coroutines,
 * one showing the training model with its weapons and one loading the stage image. So the first
 * activation runs each coroutine twice. Both coroutines wait, frame by frame, until
 * Lobby_TrainingBattleConfig exists and has a selected stage.
 */
using System.Collections;
using UnityEngine;

public class TrainingBattleSetting : SingletonByMonoBehaviour<TrainingBattleSetting>
{
	[SerializeField]
	private UISprite _Sprite;

	private IEnumerator SetTrainingInfoImageCoroutine()
	{
		while (!SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.HasInstance() || SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.Instance.SelectedStage == null)
		{
			yield return 0;
		}
		FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();
		// Loads the Atlas_coop99 atlas from the Coop_Default bundle and polls it once per frame;
		// the sprite name then comes from the selected stage's stageImg.
		base.StartCoroutine(loader.loadAsync("Coop_Default", "Atlas_coop99", false, true, null, false));
		while (!loader.isLoaded)
		{
			yield return 0;
		}
		this._Sprite.atlas = loader.LoadAsyncResult;
		this._Sprite.spriteName = SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.Instance.SelectedStage.stageImg;
		yield break;
	}

	private IEnumerator SetTrainingTelmerio()
	{
		while (!SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.HasInstance() || SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.Instance.SelectedStage == null)
		{
			yield return 0;
		}
		string trainingId = SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.Instance.SelectedStage.trainingId.ToString();
		TutorialQuestSetting questData = TutorialQuestSettingGetter.GetTutorialQuestSetting(trainingId);
		// Without a tutorial quest setting for the stage, no model is shown.
		if (questData == null)
		{
			yield break;
		}
		// Only the first id of the comma-separated list is used.
		string useTelmerioId = questData.usezoidsIDs.Split(new char[]
		{
			','
		})[0];
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowModel(useTelmerioId, delegate(LobbyCharacterController c)
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowModelController.Initialize(useTelmerioId);
			// This runs once the model is shown. Only the first weapon set is used, and its
			// weaponids must hold at least three numeric entries, which are equipped into slots 0,
			// 1 and 2.
			string text = questData.useweaponsetIDs.Split(new char[]
			{
				','
			})[0];
			TutorialWeaponSetting tutorialWeaponSetting = TutorialWeaponSettingGetter.GetTutorialWeaponSetting(text);
			string[] array = tutorialWeaponSetting.weaponids.Split(new char[]
			{
				','
			});
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EquipmentPartsModel(0, int.Parse(array[0]), null);
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EquipmentPartsModel(1, int.Parse(array[1]), null);
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.EquipmentPartsModel(2, int.Parse(array[2]), null);
		});
		yield break;
	}

	private void OnEnable()
	{
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.SetCameraRootPos(Vector3.zero);
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation(LocationKind.battle01);
		base.StartCoroutine(this.SetTrainingTelmerio());
		// Without an image sprite, only the model coroutine runs.
		if (this._Sprite == null)
		{
			return;
		}
		base.StartCoroutine(this.SetTrainingInfoImageCoroutine());
	}

	protected override void Awake()
	{
		base.Awake();
		// The sprite is looked up on the image child, replacing any serialized reference.
		this._Sprite = base.gameObject.GetComponentFromTarget<UISprite>("image", false, true);
		base.StartCoroutine(this.SetTrainingTelmerio());
		if (this._Sprite == null)
		{
			return;
		}
		base.StartCoroutine(this.SetTrainingInfoImageCoroutine());
	}

	protected void Update()
	{
	}

	public void changeBattleBackButton()
	{
		// Points the lobby back button at OnBackButtonBattle.
		APEvent_Lobby_ChildBase.SetBackButtonAction(delegate
		{
			this.OnBackButtonBattle();
		}, false);
	}

	public void OnBackButtonBattle()
	{
		Debug.Log("call APEvent_Lobby_Shop OnBackButtonBattle {0}", new object[]
		{
			base.GetType()
		});
		// When the footer shows only back and home, it is switched to IN before returning to the
		// battle root state.
		if (LobbyFooterController.IsFooterBackAndHomeOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		}
		APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Battle));
	}
}
