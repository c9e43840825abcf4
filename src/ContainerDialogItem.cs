/*
 * Shows a popup for one numbered battle container and lets the player open it for paid points or
 * start its unlock countdown. CreateContainerDialog builds it from a prefab under a parent
 * Container and wires the close, open and unlock buttons. SetDialog then sets the container number
 * and starts the step machine in updateControll, which reads the owner profile, takes the gacha
 * setting from the parent, fills the labels and afterwards refreshes the countdown every frame.
 * The shared buttonLock flag ignores presses while a server request is pending. CloseDialog
 * releases the lobby footer lock taken on creation and destroys this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class ContainerDialogItem : UIControllBase
{

	/// <summary>
	/// Steps advance one per frame in updateControll, so after SetDialog the labels are filled on
	/// the fourth frame: GetProfile, GetProfileWait, GetData, then GetDataWait, which moves to
	/// ShowDialog.
	/// </summary>
	public enum DialogStep:int
	{
		Init,
		GetProfile,
		GetProfileWait,
		GetData,
		GetDataWait,
		ShowDialog,
	}

	/// <summary>
	/// Parent that supplies the gacha setting for containerNum and runs Lottery after a successful
	/// unlock.
	/// </summary>
	Container _Container;

	DialogStep dialogStep;
	UIButton openBtn;
	BRINENEX_UIButtonController unlockBtn;
	UserProfile userProfile;
	int containerNum;

	GachaSettingData gachaData;
	bool isApiError;

	/// <summary>
	/// Seconds left on this container's unlock countdown; taken from the profile when the dialog is
	/// filled and then refreshed every frame.
	/// </summary>
	float remainingTime;

	/// <summary>
	/// True while an unlock or timer request is in flight; every button handler returns at once
	/// while it is set.
	/// </summary>
	bool buttonLock;

	bool getGachaList;



    private string[] RaritySpriteName = { "parts_rarity_R", "parts_rarity_SR", "parts_rarity_UR" };

    private string[] GetItemCntPrefabName = { "sr_num", "ur_num" };

	private void OnCloseButton()
	{
		if(buttonLock)
		{
			return;
		}
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK","UI_Preload");
		CloseDialog();

		
	}
	private void OnUnlockButton()
	{
		if(buttonLock)
		{
			return;
		}
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER");
		SetUnlockTimer(containerNum);
	}
	private void OnOpenButton()
	{
		if(buttonLock)
		{
			return;
		}
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_CLICK","UI_Preload");
		int Price = 0;
		Price = GetPriceUnlock();

		// With the account flag set, the unlock request goes out without a price check or
		// confirmation.
		if(Account.IsBattleContainerUnLock)
		{
			Unlock(containerNum);
		}
		else
		{
			if(Price <= userProfile.totalPaidPoint)
			{
				// The localized text is split on commas; the whole array goes to the dialog, and
				// parts 2 and 3 are the button labels.
				string[] s = Messages.get(transform, "Lobby_Container.Unlock", Price).Split(',');
				Dictionary<DialogController.selector, DialogController.Customize> c = new Dictionary<DialogController.selector, DialogController.Customize>()
				{
					{
						DialogController.selector.NOMAL, new DialogController.Customize ()
						{
							text = s [2], 
							action = () => {
								Unlock(containerNum);
								DialogController.setActive(false);
							}
						}
					},
					{
						DialogController.selector.CANCEL, new DialogController.Customize ()
						{
							text = s [3],
							action = () => {
								DialogController.setActive(false);
							}
						}
					}
				};
				DialogController.setActive(s, c, DialogRequestManager.Request.RequestType.message);
			}
			else
			{
				string[] s = Messages.get(transform, "Lobby_Container.CantUnlock").Split(',');
				Dictionary<DialogController.selector, DialogController.Customize> c = new Dictionary<DialogController.selector, DialogController.Customize>()
				{
					{
						DialogController.selector.NOMAL, new DialogController.Customize ()
						{
							text = s [2], 
							action = () => {
								// Switches the lobby to the purchase state: releases the footer,
								// adjusts header and footer, changes the root state, starts the
								// shop music unless it is already playing, then closes both
								// dialogs.
								LobbyFooterController.Instance.ExecuteUnLock ();
								if (ParameterUserProfile.IsHeaderOnly ()) {
									ParameterUserProfile.instance.ChangeParametor ("IN");

								}
								if(!LobbyFooterController.IsFooterBackAndHomeOnly())
								{
									LobbyFooterController.Instance.ChangeParametor ("OUT");
								}
								
								APEvent_Lobby_ChildBase.NextRootState (typeof(LLState_Purchase));
								if ("M04_shop" != SystemBase<AudioManager2>.Instance.GetCurrentBGMName()) {
									SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f,null, null);
								}
								DialogController.setActive(false);
								CloseDialog ();

							}
						}
					},
					{
						DialogController.selector.CANCEL, new DialogController.Customize ()
						{
							text = s [3],
							action = () => {
								DialogController.setActive(false);
							}
						}
					}
				};
				DialogController.setActive(s, c, DialogRequestManager.Request.RequestType.message);
			}
		}
	}

	/// <summary>
	/// Maps container slots 1 to 4 to the gacha id stored in the profile; any other number leaves
	/// the id at 0. If several list entries match, the last one wins because the loop keeps
	/// overwriting.
	/// </summary>
	private void OnFinishGetGachaList(List<GachaSettingData> gl)
	{
		int cID = 0;
		switch(containerNum)
		{
		case 1:
			cID = userProfile.battleContainer.battleContainer_1;
			break;
		case 2:
			cID = userProfile.battleContainer.battleContainer_2;
			break;
		case 3:
			cID = userProfile.battleContainer.battleContainer_3;
			break;
		case 4:
			cID = userProfile.battleContainer.battleContainer_4;
			break;
		}
		foreach(var g in gl)
		{
			if(cID == g.gachaId)
			{
				gachaData = g;
			}
		}
		getGachaList = true;
	}


	private void GetUserProfile()
	{
		StartCoroutine("UpdateUserProfileCorutine");
	}
	/// <summary>
	/// Starts a reload, then yields each frame until the profile manager exists and reports that
	/// the reload finished. After that it clears buttonLock and invokes the callback.
	/// </summary>
	private IEnumerator UpdateUserProfileCorutine(Action callback)
	{

		OwnerProfileManager.Reload (OwnerProfileManager.reloadtype.ownerprofile_noachive);
		while(true)
		{
			if( OwnerProfileManager.getInstance() && OwnerProfileManager.getInstance().isFinishReload() )
				break;
			yield return true;
		}
		buttonLock = false;
        callback();
		yield break;
	}

	string mCCAGWGuide;
	Action mCCAGWAction;

	/// <summary>
	/// Repeats until the guide id is null or empty or the guide counts as cleared. Each pass waits
	/// frame by frame while another guide runs, then requests this guide with mCCAGWAction.
	/// </summary>
	IEnumerator Coroutine_CallActive_GuideWait()
	{
		while (true) {
			if (mCCAGWGuide == null) {
				break;
			}
			if (string.IsNullOrEmpty (mCCAGWGuide)) {
				break;
			}
			if (APEvent_PlayerGuide.isClear (mCCAGWGuide)) {
				break;
			}
			while (APEvent_PlayerGuide.IsPlayerGuideExec ()) {
				yield return true;
			}
			APEvent_PlayerGuide.OnPlayerGuide (mCCAGWGuide, true, mCCAGWAction, false);
		}
	}
	




	/// <summary>
	/// Any earlier timer loader on this object is destroyed first, so only one such request
	/// component exists at a time.
	/// </summary>
	private void SetUnlockTimer(int num)
	{
		LoadJsons_SetContainerUnlockTimer jc = gameObject.GetComponent<LoadJsons_SetContainerUnlockTimer>();
		if(jc)
		{
			Destroy(jc);
		}
		
		buttonLock = true;
		isApiError = false;
		LoadJsons_SetContainerUnlockTimer lj = gameObject.AddComponent<LoadJsons_SetContainerUnlockTimer>();
		lj.BattleContainerNum = num;
		lj.onFinish = SetUnlockTimerResult;
		lj.onDataStatus = OnDataStatusSetUnlockTimer;
	}
	/// <summary>
	/// Clears the lock and closes the popup whether or not an error was flagged.
	/// </summary>
	private void SetUnlockTimerResult(SetContainerUnlockTimerResult val)
	{
		buttonLock = false;
		if(isApiError)
		{
			CloseDialog();
		}
		else {
			CloseDialog();
		}
	}
	/// <summary>
	/// Status none shows nothing. The listed statuses also log a warning, and every other status
	/// shows the same error dialog. Its OK button closes the popup and sets the background frame's
	/// next state to a boot frame.
	/// </summary>
	private void OnDataStatusSetUnlockTimer(int status)
	{
		buttonLock = false;

		string[] s = null;
		switch((LoadJsons_SetContainerUnlockTimer.DataStatus)status)
		{
		case LoadJsons_SetContainerUnlockTimer.DataStatus.none:

			break;
		case LoadJsons_SetContainerUnlockTimer.DataStatus.no_container:
		case LoadJsons_SetContainerUnlockTimer.DataStatus.no_set_timer:
		case LoadJsons_SetContainerUnlockTimer.DataStatus.already_unlock:
		{
			Debug.LogWarning("API ERR : "+status);
			s = Messages.get(transform, "Lobby_Container.Error").Split(',');

		}break;
		default:
		{
			s = Messages.get(transform, "Lobby_Container.Error").Split(',');
		}break;
		}
		if(s != null)
		{
			Dictionary<DialogController.selector, DialogController.Customize> c = new Dictionary<DialogController.selector, DialogController.Customize>()
			{
				{
					DialogController.selector.OK, new DialogController.Customize ()
					{
						text = s [2], 
						action = () => {
							CloseDialog();
							DialogController.setActive(false);
							BackGroundFrame.next_state = new LLState_BootFrame(true);
						}
					}
				}
			};
			// Only the first two parts of the message go to the dialog as text; part 2 labels the
			// OK button.
			DialogController.setActive(new []{ s[0], s[1] }, c, DialogRequestManager.Request.RequestType.message);
		}
	}



	/// <summary>
	/// As in SetUnlockTimer, an existing unlock loader is removed before a fresh one is added and
	/// configured.
	/// </summary>
	private void Unlock(int num)
	{
		LoadJsons_UnlockBattleContainer jc = gameObject.GetComponent<LoadJsons_UnlockBattleContainer>();
		if(jc)
		{
			Destroy(jc);
		}

		isApiError = false;
		buttonLock = true;
		LoadJsons_UnlockBattleContainer lj = gameObject.AddComponent<LoadJsons_UnlockBattleContainer>();
		lj.BattleContainerNum = num;
		BackGroundFrame.GoToContainerRoom = false;
		lj.onFinish = UnlockResult;
	}
	/// <summary>
	/// On success the popup closes first, then the parent runs Lottery for this container with the
	/// argument 2.
	/// </summary>
	private void UnlockResult(UnlockBattleContainerResult val)
	{
		if(isApiError)
		{
			CloseDialog();
		}
		else
		{
			CloseDialog();
			_Container.Lottery(2,containerNum);
		}
	}

	/// <summary>
	/// Runs only while this container is the profile's unlock target with time left. While
	/// remainingTime is positive it is refreshed from the live value and clamped at 0. Once it
	/// reaches 0 the popup closes, and the open price is recomputed every frame.
	/// </summary>
	private void SetRemainingTime()
	{
		if (userProfile.battleContainer.unlockTargetNum > 0 && userProfile.battleContainer.unlockTargetNum==containerNum
			&& userProfile.battleContainer.unlockRemainingTime > 0 && userProfile.battleContainer.unlockTargetNum > 0)
		{
			if(remainingTime > 0f)
			{
				remainingTime = ParameterUserProfile.BC_RemainingTime;
				if(remainingTime < 0f)
				{
					remainingTime = 0f;
				}
			}

			UILabel remainTimeLabel = transform.FindChild("popup_window/container_area/label_time").GetComponent<UILabel>();
			if(remainingTime > 0f)
			{
				// Example: 3725 seconds gives Hours 1, Minutes 2, Seconds 5, so the label reads
				// 1:02:05.
				TimeSpan sp = new TimeSpan(0, 0, (int)remainingTime);
				remainTimeLabel.text = "アンロックまで "+String.Format("{0}",String.Format("{0}:{1:d2}:{2:d2}", sp.Hours, sp.Minutes, sp.Seconds));
			}
			else
			{
				CloseDialog();
				return;
			}

			UILabel priceLabel = transform.FindChild("popup_window/btn_open/label_num").GetComponent<UILabel>();
			priceLabel.text = GetPriceUnlock().ToString();
		}
	}


	/// <summary>
	/// Returns -1 when the profile, its container data or the gacha setting is missing. Price is
	/// ceil(time / unlockShortenTimeMin) * unlockCostMin. It uses the full unlock time unless this
	/// container is the one counting down, in which case it uses remainingTime. Example: 3600 s, a
	/// 600 s step and a cost of 5 give 6 * 5 = 30. 1300 s remaining gives ceil(2.17) = 3, so the
	/// price is 15.
	/// </summary>
	private int GetPriceUnlock()
	{
		if(userProfile == null || gachaData == null || userProfile.battleContainer == null)
		{
			return -1;
		}
		int Price = 0;
		if (userProfile.battleContainer.unlockTargetNum == 0 || userProfile.battleContainer.unlockTargetNum != containerNum)
		{
			Price = (Mathf.CeilToInt ((float)gachaData.unlockNeedTime / (float)userProfile.battleContainer.unlockShortenTimeMin) * userProfile.battleContainer.unlockCostMin);
		}
		else
		{
			Price = (Mathf.CeilToInt (remainingTime / (float)userProfile.battleContainer.unlockShortenTimeMin) * userProfile.battleContainer.unlockCostMin);
		}
		return Price;
	}

	protected override void awakeControll ()
	{
		Transform t = findTransform ("btn_open");
		if (t) {
			openBtn = t.gameObject.GetComponent<UIButton>();
		}
		dialogStep = DialogStep.Init;

		// Locks the lobby footer and profile changes while the popup is up; CloseDialog releases
		// both unless a tutorial is running.
		LobbyFooterController.Instance.ExecuteLock();

		ParameterUserProfile.instance.IsChangeLock = true;

	}



	protected override void startControll ()
	{

	}
	
	protected override void updateControll ()
	{
		switch (dialogStep) {
		case DialogStep.Init:
		{
		}break;
		case DialogStep.GetProfile:
		{
			dialogStep = DialogStep.GetProfileWait;
		}break;
		case DialogStep.GetProfileWait:
		{
			userProfile = ParameterUserProfile.OwnerProfile;
			dialogStep = DialogStep.GetData;
		}break;
		case DialogStep.GetData:
		{
			dialogStep = DialogStep.GetDataWait;
			// The setting is read synchronously from the parent, so the flag is set here and
			// GetDataWait proceeds on the next frame.
			getGachaList = true;
			gachaData = _Container.GetGachaSetting(containerNum);
		}break;
		case DialogStep.GetDataWait:
		{
			if(getGachaList)
			{
				remainingTime = userProfile.battleContainer.unlockRemainingTime;

				ChangeDialogInfo();
				dialogStep = DialogStep.ShowDialog;



				// The guide coroutine runs on PlayerGuide's root object, not on this one, so
				// destroying the popup does not stop it.
				if (Account.IsBattleContainerUnLock) {
					mCCAGWGuide = ".PGuide_BattleContainer2";

					IEnumerator ie = Coroutine_CallActive_GuideWait ();
					if (PlayerGuide.CorutineRoot) {
						PlayerGuide.CorutineRoot.StartCoroutine (ie);
					}
				}



			}
		}break;
		case DialogStep.ShowDialog:
		{
			SetRemainingTime();
		}break;
		}
	}
	
	protected override void destroyControll ()
	{
		// GetComponentsInChildren includes inactive children and this object's own Transform, so
		// the whole popup hierarchy is destroyed.
		Transform[] ts = GetComponentsInChildren<Transform>(true);
		foreach (var t in ts) {
			Destroy(t.gameObject);
		}
	}




	protected void ChangeDialogInfo()
	{
		if(gachaData != null)
		{
			UISprite containerIcon = transform.FindChild("popup_window/container_area/container_icon").GetComponent<UISprite>();
			// Picks the container art for types 1 to 6; any other type keeps the prefab's sprite.
			switch(gachaData.containerType)
			{
			case 1:
			{
				containerIcon.spriteName = "support_container_00";
			}break;
			case 2:
			{
				containerIcon.spriteName = "normal_container_00";
			}break;
			case 3:
			{
				containerIcon.spriteName = "rare_container_00";
			}break;
			case 4:
			{
				containerIcon.spriteName = "black_container_00";
			}break;
			case 5:
			{
				containerIcon.spriteName = "suparea_container_00";
			}break;
			case 6:
			{
				containerIcon.spriteName = "premium_container_00";
			}break;
			}
			UILabel nameLabel = transform.FindChild("popup_window/name_area/label_name").GetComponent<UILabel>();
			nameLabel.text = gachaData.name;

			UILabel rarePointLabel = transform.FindChild ("popup_window/container_area/resource_area/parts_num").GetComponent<UILabel> ();
			rarePointLabel.text = gachaData.rarePointMin + "～" + gachaData.rarePointMax;

			int unlockTime = 0;
			if (userProfile.battleContainer.unlockTargetNum > 0 && userProfile.battleContainer.unlockTargetNum==containerNum && userProfile.battleContainer.unlockRemainingTime > 0)
			{
				// A running countdown shows the live remaining time; otherwise the full unlock
				// time from the setting is shown.
				unlockTime = (int)ParameterUserProfile.BC_RemainingTime;
			}
			else
			{
				unlockTime = gachaData.unlockNeedTime;
			}
			TimeSpan sp = new TimeSpan(0,0,unlockTime);
			UILabel timerLabel = transform.FindChild("popup_window/container_area/label_time").GetComponent<UILabel>();
			// TimeSpan.Hours drops whole days, so any time of a day or more is shown as a fixed
			// 24:00:00.
			if (unlockTime >= 86400) {
				timerLabel.text = "アンロックまで 24:00:00";
			} else {
				timerLabel.text = "アンロックまで "+String.Format("{0}",String.Format("{0}:{1:d2}:{2:d2}", sp.Hours, sp.Minutes, sp.Seconds));
			}
		}


		// The unlock button is enabled only when no container is counting down, or when another
		// container is the target and its time is 0.
		if(userProfile.battleContainer.unlockTargetNum == 0 || (userProfile.battleContainer.unlockTargetNum != containerNum && userProfile.battleContainer.unlockRemainingTime == 0))
        {
            unlockBtn.Enable();
        }
        else
        {
            unlockBtn.Disable();
        }


		UILabel priceLabel = transform.FindChild("popup_window/btn_open/label_num").GetComponent<UILabel>();
		priceLabel.text = GetPriceUnlock().ToString();

		//　コンテナ前面
		GameObjectExtension.SetLayerRecursively(gameObject,"UI Front");
	}

	/// <summary>
	/// Destroys only this component; the footer and profile-change locks stay held during a
	/// tutorial.
	/// </summary>
	public void CloseDialog()
	{
		BackGroundFrame.GoToContainerRoom = false;

        if (!Account.IsTutorial) {
            LobbyFooterController.Instance.ExecuteUnLock ();
            ParameterUserProfile.instance.IsChangeLock = false;
        }
		Destroy(this);
		
	}
	/// <summary>
	/// Sets the container number and starts the step machine from GetProfile; until this is called,
	/// updateControll stays idle in Init.
	/// </summary>
	public void SetDialog(int num)
	{
		buttonLock = false;
		containerNum =  num;
		dialogStep = DialogStep.GetProfile;

		LobbyFooterController.Instance.ExecuteLock();
		ParameterUserProfile.instance.IsChangeLock = true;
	}

	/// <summary>
	/// Returns null when no prefab is given. Buttons are found by fixed child paths, and handlers
	/// are bound by method name, so renaming OnCloseButton, OnOpenButton or OnUnlockButton breaks
	/// these bindings.
	/// </summary>
	public static ContainerDialogItem CreateContainerDialog(UnityEngine.Object prefabDialog, Container parent)
	{
		ContainerDialogItem ret = null;
		if (prefabDialog) {

			GameObject go = Instantiate(prefabDialog) as GameObject;
			go.SetLayerRecursively ("Default");
			go.name = "ContainerDialog";
			
			SetParent (go, parent.gameObject);
			
			ret = go.AddComponent<ContainerDialogItem> ();
			ret._Container = parent;
			
			Transform t = go.transform.FindChild ("popup_window/btn_close");
			if (t) {
				ret.AddEventTrigger (t.gameObject, ret, "OnCloseButton");
			}
			t = go.transform.FindChild ("popup_window/btn_open");
			if (t) {
				ret.openBtn = t.gameObject.GetComponent<UIButton>();
				ret.AddEventTrigger (t.gameObject, ret, "OnOpenButton");
			}
			t = go.transform.FindChild ("popup_window/btn_unlock");
			if (t) {

                ret.unlockBtn = t.gameObject.ReAddingComponent<BRINENEX_UIButtonController>();

				ret.AddEventTrigger (t.gameObject, ret, "OnUnlockButton");
			}
		}
		return ret;
	}

}
