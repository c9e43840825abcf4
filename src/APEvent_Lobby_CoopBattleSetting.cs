/*
 * Drives the co-op battle setting screen: switching to sub-states, starting a battle, and
 * restoring BP. Starting a ranking event battle with no BP routes into the BP charge flow instead.
 * That flow offers a held recovery item, a jump to the shop, or an already-full notice. Using an
 * item sets loading under LoadKey, and UseBPRecoverItem sends the recovery, refreshes event data
 * and reloads the profile and monsters before reporting the result. Back handling is layered: each
 * sub-state installs a back action that returns here, and returning installs one that leaves for
 * the info screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class APEvent_Lobby_CoopBattleSetting : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Shared by isLoading(true) in the use-item dialog and isLoading(false) at the end of
	/// UseBPRecoverItem. Both must use this same key for the loading state to clear.
	/// </summary>
	private const string LoadKey = "CallBPRecoverAPI";

	//--------------------------------
	// バトル
	//--------------------------------
	private void Battle_Select_Pilot()
	{
		// The tutorial blocks the pilot and large sub-states, while Battle_Select_Lists has no
		// such check.
		if(Account.IsTutorial){
			return;
		}
		changeState(typeof(LLState_Lobby_BattlePilot));
		changeBattleBackButton();
	}

	private void Battle_Select_Large()
	{
		if(Account.IsTutorial){
			return;
		}
		changeState(typeof(LLState_Lobby_BattleLarge));
		changeBattleBackButton();
	}

	private void Battle_Select_Lists()
	{
		changeState(typeof(LLState_Lobby_BattleLists));
		changeBattleBackButton();
	}

	private void Event_Select_BattleStart()
	{
		System.Action act = () =>
			{
				// HasInstance is checked first, so EventBattleSetting.Instance is read only when
				// one exists. A BP of 0 or below sends the player to the charge flow instead of
				// starting.
				if(SingletonByMonoBehaviour<EventBattleSetting>.HasInstance() &&
					SingletonByMonoBehaviour<EventBattleSetting>.Instance.IsRankingBattle &&
					SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BP <= 0){
					Event_Select_UseBPCharge();

				}else if(Account.IsBattleSetting){
					SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle = true;
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.TutorialQuestID = 100;
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
				}else{
					SingletonByMonoBehaviour<CoopBattleSetting>.Instance.ShowCoopDifficulty();
				}
			};
		act();
	}

	protected override System.Type backState()
	{
		return typeof(LLState_Lobby_Battle);
	}
	
	/// <summary>
	/// Installed after each sub-state switch, so the next back press runs OnBackButtonBattleSetting
	/// and returns to this screen.
	/// </summary>
	public void changeBattleBackButton(){
		SetBackButtonAction(() => {
			OnBackButtonBattleSetting();
		}, true);
	}

	/// <summary>
	/// Returns to the setting state and replaces the back action. A second back press then hides
	/// the difficulty picker and leaves for the event info or co-op info state. The choice depends
	/// on LLState_Lobby_BattleSetting.eventBattle at that moment.
	/// </summary>
	public void OnBackButtonBattleSetting()
	{
		changeState(typeof(LLState_Lobby_CoopBattleSetting));
		SetBackButtonAction(() => {
			SingletonByMonoBehaviour<CoopBattleSetting>.Instance.HideCoopDifficulty();
			if(LLState_Lobby_BattleSetting.eventBattle){
				if(LobbyFooterController.IsFooterBackAndHomeOnly()){
					SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
				}
				changeState(typeof(LLState_Lobby_BattleEventInfo));
			}else{
				if(LobbyFooterController.IsFooterBackAndHomeOnly()){
					SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
				}
				changeState(typeof(LLState_Lobby_BattleCoopInfo));
			}
		}, true);
	}

	private void Attach_RecavaryNum(VALVORIASendMessageTelegram args)
	{
		if(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance() == null){
			return;
		}
		LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().SetRecoveryCountObject(args.gameObject);
	}

	void ShowDialog_UseBPRecoverItem(GetItemUserData _item, System.Boolean _from_button = false)
	{
		// Each message is one comma-separated string. Parts 0 and 1 go to the dialog and parts 2
		// and 3 label the left and right buttons, so the text needs at least four parts. For
		// _item.num 3 the format arguments are 3 and 2.
		string[] message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
			"APEvent_Lobby_BattleSetting.BP.NotEnough", _item.num, _item.num - 1).Split(',');
		if(_from_button){
			message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
				"APEvent_Lobby_BattleSetting.BP.FromButton.NotEnough", _item.num, _item.num - 1).Split(',');
		}
		Dictionary<DialogController.selector,DialogController.Customize> setting;

		setting = new Dictionary<DialogController.selector,DialogController.Customize>()
		{
			{
				DialogController.selector.SELECTOR_LEFTBUTTON,
				new DialogController.Customize
				{
					text = message[2],
					action = () =>
					{
						// Loading turns on before the coroutine starts, and the dialog closes
						// without waiting for the coroutine.
						LoadBase.isLoading(true, LoadKey);

						//BPを回復する
						StartCoroutine(UseBPRecoverItem());

						DialogController.setActive(false, null);
					}
				}
			},
			{
				DialogController.selector.SELECTOR_RIGHTBUTTON,
				new DialogController.Customize
				{
					text = message[3],
					action = () =>
					{
						DialogController.setActive(false, null);
					}
				}
			}
		};
		DialogController.setActive(message[0], message[1], setting);
	}

	private IEnumerator UseBPRecoverItem()
	{
		// Polls once per frame until the recovery component reports loaded.
		// LoadJsons_GetEventUserData is added only after that, so the two loads run in sequence.
		var json = gameObject.ReAddingComponent<LoadJsons_RecoveryEventBattlePoint>();
		while(!json.isLoaded()){
			yield return null;
		}

		var json2 = gameObject.ReAddingComponent<LoadJsons_GetEventUserData>();
		while(!json2.isLoaded()){
			yield return null;
		}

		// Both reloads start before either wait. Each wait also covers the case where the manager
		// instance does not exist yet. There is no timeout, so loading stays on until both finish.
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		MonsterManager.Reload();
		while(LocationEntityBase<OwnerProfileManager>.getInstance()== null || !LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload()){
			yield return null;
		}
		while(LocationEntityBase<MonsterManager>.getInstance()== null || !LocationEntityBase<MonsterManager>.getInstance().isFinishReload()){
			yield return null;
		}

		LoadBase.isLoading(false, LoadKey);

		string[] message;
		// Only data_status 2000004 picks the failure message; any other value shows success.
		if(json.data_status == 2000004){
			//失敗した時
			message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
				"APEvent_Lobby_BattleSetting.BP.Recover.Failed").Split(',');
		}else{
			//成功した時
			message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
				"APEvent_Lobby_BattleSetting.BP.Recover.Success").Split(',');
		}
		Dictionary<DialogController.selector,DialogController.Customize> setting;

		setting = new Dictionary<DialogController.selector,DialogController.Customize>()
		{
			{
				DialogController.selector.SELECTOR_CENTERBUTTON,
				new DialogController.Customize
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false, null);
					}
				}
			}
		};
		DialogController.setActive(message[0], message[1], setting);
	}

	/// <summary>
	/// The left button leaves for the item recovery shop and the right one only closes.
	/// </summary>
	void ShowDialog_BuyBPRecoverItem(System.Boolean _from_button = false)
	{
		string[] message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
			"APEvent_Lobby_BattleSetting.BP.ItemNotHave").Split(',');
		if(_from_button){
			message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
				"APEvent_Lobby_BattleSetting.BP.FromButton.ItemNotHave").Split(',');
		}

		Dictionary<DialogController.selector, DialogController.Customize> setting;
		setting = new Dictionary<DialogController.selector, DialogController.Customize>()
		{
			{
				DialogController.selector.SELECTOR_LEFTBUTTON,
				new DialogController.Customize
				{
					text = message[2],
					action = () =>
					{
						// The footer goes "OUT" unless IsFooterBackAndHomeOnly is true or it is
						// already "LAB_IN".
						if(!LobbyFooterController.IsFooterBackAndHomeOnly() &&
							!SystemBase<LobbyFooterController>.Instance.IsParamter("LAB_IN")){
							SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
						}
						SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER", null);
						// The shop back action is set before the root state switch. The shop BGM
						// starts only when it is not already playing.
						SetBackButtonAction(APEvent_Lobby.OnBackButtonShop);
						NextRootState(typeof(LLState_Lobby_ShopItemRecovery));
						if("M04_shop" != SystemBase<AudioManager2>.Instance.GetCurrentBGMName()){
							SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop");
						}
						DialogController.setActive(false, null);
					}
				}
			},
			{
				DialogController.selector.SELECTOR_RIGHTBUTTON,
				new DialogController.Customize
				{
					text = message[3],
					action = () =>
					{
						DialogController.setActive(false, null);
					}
				}
			}
		};
		DialogController.setActive(message[0], message[1], setting);

	}


	/// <summary>
	/// With BP below BPMax, say 0 of 5, a held item leads to the use dialog and no item leads to
	/// the buy dialog. Both get the button variant of their message. At or above BPMax, only a
	/// one-button notice is shown.
	/// </summary>
	void Event_Select_UseBPCharge()
	{
		//BP回復アイテムの使用or購入
		if(SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BP < SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BPMax){
			GetItemUserData _bp_recover_item = LocationEntityBase<OwnerProfileManager>.getInstance().UserBPRecoveryItem;
			if(_bp_recover_item != null){
				ShowDialog_UseBPRecoverItem(_bp_recover_item, true);
			}else{
				ShowDialog_BuyBPRecoverItem(true);
			}
		}else{
			string[] message = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform,
				"APEvent_Lobby_BattleSetting.BP.Recover.AlreadyMax").Split(',');
			Dictionary<DialogController.selector, DialogController.Customize> setting;
			setting = new Dictionary<DialogController.selector, DialogController.Customize>()
			{
				{
					DialogController.selector.SELECTOR_CENTERBUTTON,
					new DialogController.Customize
					{
						text = message[2],
						action = () =>
						{
							DialogController.setActive(false, null);
						}
					}
				}
			};
			DialogController.setActive(message[0], message[1], setting);
		}
	}

	/// <summary>
	/// Home BGM is switched in first, then any MatchingDialog found is closed. Unity's bool check
	/// treats a missing or destroyed dialog as false.
	/// </summary>
	void Event_Close_Matching_Dialog()
	{
		//マッチングボックスが開かれてる場合は閉じる
		SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home");

		MatchingDialog _matching_box = LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().GetComponentInChildren<MatchingDialog>();
		if(_matching_box){
			_matching_box.CloseDialog();
		}
	}

	private void Event_Select_OfflineBattleStart()
	{
		// Unlike the Account.IsBattleSetting path, no tutorial flags or quest ID are set before
		// Initialize.
		SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
	}
}
