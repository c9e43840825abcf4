/*
 * Routes lobby tab and shop selections to root lobby states and runs the stamina-recovery dialogs.
 * Each OnSelect_ handler first offers its target action to the static InterPredicate hook, which
 * can swallow it, and otherwise runs the matching Event_Select_ method only if the attached
 * UIToggle is absent or switched on. Those Event_Select_ methods check the footer controller's
 * IsChenged flag, adjust header and footer parameters, call NextRootState and switch background
 * music only when a different track is playing. Stamina recovery pays with an owned recovery item
 * or else with paid points, confirms through DialogController, then calls the recovery API and
 * reloads profile and monster data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

class APEvent_Lobby : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Interceptor shared by every instance. It receives the action a selection would run, and a
	/// true result cancels the default handling, so whether that action runs is then up to the
	/// predicate.
	/// </summary>
	public static Predicate<Action> InterPredicate;

	/// <summary>
	/// Public name string matching the quest-bar confirm method below, spelling included.
	/// </summary>
	public static readonly string state_name_RecoverStaminaQuestBar = "Evemt_Select_RecoverStamina_QuestBar_Confirm";

	public void OnSelect_Home()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Home))
		{
			return;
		}
		// A missing UIToggle is treated as a plain button. With a toggle, only a switch to on
		// fires, so switching a tab off does nothing.
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Home();
		}
	}

	/// <summary>
	/// The remaining OnSelect_ handlers follow the same intercept-then-toggle pattern as
	/// OnSelect_Home and differ only in the action they forward.
	/// </summary>
	void OnSelect_Back()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Back))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Back();
		}
	}


	void OnSelect_Battle()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Battle))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Battle();
		}
	}

	void OnSelect_Lab()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Lab))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Lab();
		}
	}

	void OnSelect_Shop()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Shop))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Shop();
		}
	}

	void OnSelect_Friend()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Friend))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Friend();
		}
	}

	void OnSelect_Gasha()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Gasha))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Gasha();
		}
	}

	void OnSelect_Mission()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Mission))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Mission();
		}
	}

	void OnSelect_Other()
	{
		if (InterPredicate != null && InterPredicate(Event_Select_Other))
		{
			return;
		}
		UIToggle t = GetComponent<UIToggle>();
		if (t == null || t.value == true)
		{
			Event_Select_Other();
		}
	}

	/// <summary>
	/// Static, so at most one deferred action is pending across all instances.
	/// </summary>
	static Coroutine mCorutine_EventNext;
	/// <summary>
	/// Defers act until the lobby is idle. While nextWait is set, it polls loading every 0.1 s,
	/// then waits another 0.3 s and repeats if loading has started again, and finally clears
	/// nextWait. If lobby progress is unfinished or the screen mask is visible, it retries once
	/// after 0.2 s and drops act if the lobby is still busy.
	/// </summary>
	IEnumerator _EventNext(Action act)
	{
		if (nextWait == true)
		{
			do
			{
				while (LoadBase.isLoading() == true)
					yield return new WaitForSeconds(0.1f);

				// This settle delay catches a load that begins right after the previous one ends;
				// the outer loop checks isLoading again afterwards.
				yield return new WaitForSeconds(0.3f);
			}
			while (LoadBase.isLoading() == true);
			nextWait = false;
		}

		if (LLState_Lobby.isProgressFinishAll() == false
			|| ScreenMaskController.getInstance().gameObject.activeSelf == true
			)
		{
			yield return new WaitForSeconds(0.2f);
			if (LLState_Lobby.isProgressFinishAll() == false
				|| ScreenMaskController.getInstance().gameObject.activeSelf == true
				)
			{
				yield break;
			}
		}

		if (act != null)
			act();
	}

	/// <summary>
	/// The coroutine runs on BackGroundFrame's instance, so it does not depend on this component
	/// staying active. A newer call cancels the pending one, so the last request wins.
	/// </summary>
	void nextEntry(Action act)
	{
		if (mCorutine_EventNext != null)
		{
			BackGroundFrame.getInstance().StopCoroutine(mCorutine_EventNext);
			mCorutine_EventNext = null;
		}
		mCorutine_EventNext = BackGroundFrame.getInstance().StartCoroutine(_EventNext(act));
	}

	/// <summary>
	/// Does nothing unless the footer reports IsChenged and ExecuteBackHome returns true. A header
	/// or footer left in a reduced mode is set back to "IN" before the move to the home state.
	/// </summary>
	protected override void Event_Select_Home()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}

		if (!SystemBase<LobbyFooterController>.Instance.ExecuteBackHome())
		{
			return;
		}

		if (ParameterUserProfile.IsHeaderOnly()) { ParameterUserProfile.instance.ChangeParametor("IN"); }
		if (LobbyFooterController.IsFooterBackAndHomeOnly()) { SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN"); }
		NextRootState(typeof(LLState_Lobby_Home));
		// The track is restarted only when its name differs, so selecting the tab again does not
		// restart music that is already playing; every tab handler below follows this pattern.
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M02_home")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f);
	}

	void Event_Select_Dungeon()
	{
	}

	void Event_Select_Battle()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		// Unlike the other tabs, the music and tutorial-effect changes are skipped when
		// NextRootState refuses the transition.
		if (!NextRootState(typeof(LLState_Lobby_Battle)))
		{
			return;
		}
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M02_home")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60);
		// In the tutorial, entering the battle state hides the footer's battle effect; the lab
		// handler does the same with the lab effect.
		if(Account.IsTutorial)
		{
			SystemBase<LobbyFooterController>.Instance.HideBattleEff();
		}
	}

	void Event_Select_Lab()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		NextRootState(typeof(LLState_Lobby_Lab));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M03_labo")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M03_labo", true, 60f);
		if (Account.IsTutorial)
		{
			SystemBase<LobbyFooterController>.Instance.HideLabEff();
		}
	}

	void Event_Select_Shop()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		NextRootState(typeof(LLState_Lobby_Shop));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M04_shop")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f);
	}

	void Event_Select_Gasha()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}

		NextRootState(typeof(LLState_Lobby_Gasha));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M02_home")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f);
	}

	void Event_Select_Friend()
	{
	}

	void Event_Select_Other()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		NextRootState(typeof(LLState_Lobby_Other));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M02_home")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f);
	}

	void Event_Select_Mission()
	{
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		NextRootState(typeof(LLState_Lobby_MissionList));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M02_home")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home", true, 60f);
	}

	void Event_Select_BattleDoor()
	{
	}

	void Event_Select_Return()
	{
		Static_Event_Select_Return();
	}

	/// <summary>
	/// Shows a yes/no dialog from a localized message split on commas into body, yes label and no
	/// label, so the message needs at least three parts.
	/// </summary>
	public static void Static_Event_Select_Return()
	{
		// Returns without a dialog when no Lobby instance exists, because the message lookup uses
		// its transform.
		if (!LocationEntityBase<Lobby>.getInstance())
		{
			return;
		}
		string[] ms = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "APEvent_Lobby.Event_Select_Return").Split(',');

		Dictionary<DialogController.selector, DialogController.Customize> jds = new Dictionary<DialogController.selector, DialogController.Customize>();
		jds.Add(DialogController.selector.Yes, new DialogController.Customize()
		{
			text = ms[1],
			action = () =>
			{
				DialogController.setActive(false);
				// Yes closes the dialog and queues a new LLState_BootFrame as BackGroundFrame's
				// next state.
				BackGroundFrame.next_state = new LLState_BootFrame(true);
			},
		});
		jds.Add(DialogController.selector.No, new DialogController.Customize()
		{
			text = ms[2],
			action = () =>
			{
				DialogController.setActive(false);
			},
		});

		DialogController.setActive(ms[0], jds);
	}

	void Evemt_Select_Purchese()
	{
		Static_Event_Select_Purchese();
	}

	/// <summary>
	/// Blocked while the header is change-locked, during the home tutorial, or when the footer is
	/// not IsChenged.
	/// </summary>
	public static void Static_Event_Select_Purchese()
	{
		if (ParameterUserProfile.instance.IsChangeLock)
		{
			return;
		}
		if (APEvent_PlayerGuide.IsHomeTutorial()) { return; }
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		if (ParameterUserProfile.IsHeaderOnly())
		{
			ParameterUserProfile.instance.ChangeParametor("IN");
		}

		// The footer goes "OUT" unless it is already in back-and-home mode or holds the "LAB_IN"
		// parameter.
		if (!LobbyFooterController.IsFooterBackAndHomeOnly() && !SystemBase<LobbyFooterController>.Instance.IsParamter("LAB_IN"))
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		}
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER");
		// The back action is installed before the state change, so back from the purchase screen
		// leads to the shop state through OnBackButtonShop.
		changeShopBackButton();
		NextRootState(typeof(LLState_Purchase));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M04_shop")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f);
	}

	/// <summary>
	/// Same guards and footer handling as the purchase entry, but it opens the item-recovery shop
	/// state.
	/// </summary>
	void Event_Select_ShopItemRecovery()
	{
		if (ParameterUserProfile.instance.IsChangeLock)
		{
			return;
		}
		if (APEvent_PlayerGuide.IsHomeTutorial()) { return; }
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		if (ParameterUserProfile.IsHeaderOnly())
		{
			ParameterUserProfile.instance.ChangeParametor("IN");
		}

		if (!LobbyFooterController.IsFooterBackAndHomeOnly() && !SystemBase<LobbyFooterController>.Instance.IsParamter("LAB_IN"))
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		}
		SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER");
		changeShopBackButton();
		NextRootState(typeof(LLState_Lobby_ShopItemRecovery));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M04_shop")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f);
	}

	void Event_Select_ShopItem()
	{
		if (ParameterUserProfile.instance.IsChangeLock)
		{
			return;
		}
		if (APEvent_PlayerGuide.IsHomeTutorial()) { return; }
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}

		UserProfile profile = ParameterUserProfile.OwnerProfile;
		// Boost counts as active when BoostLimitDate is set and still after NowDateTime. For
		// example, a limit 300 s after now gives -300 s, so IsBoost is true and the selection does
		// nothing. An unset default limit counts as no boost.
		bool IsBoost = profile.BoostLimitDate == default(DateTime) ? false : (profile.NowDateTime - profile.BoostLimitDate).TotalSeconds < 0;
		if (!IsBoost)
		{
			if (ParameterUserProfile.IsHeaderOnly())
			{
				ParameterUserProfile.instance.ChangeParametor("IN");
			}
			if (!LobbyFooterController.IsFooterBackAndHomeOnly() && !SystemBase<LobbyFooterController>.Instance.IsParamter("LAB_IN"))
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
			}
			changeShopBackButton();
			NextRootState(typeof(LLState_Lobby_ShopItem));
			SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER");
			if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M04_shop")
				SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f);
		}
	}

	/// <summary>
	/// Unlike the other shop entries, it has no change-lock check, and it sends the footer "OUT"
	/// even when "LAB_IN" is set.
	/// </summary>
	void Event_Select_ShopPoint()
	{
		if (APEvent_PlayerGuide.IsHomeTutorial()) { return; }
		if (!SystemBase<LobbyFooterController>.Instance.IsChenged)
		{
			return;
		}
		if (ParameterUserProfile.IsHeaderOnly())
		{
			ParameterUserProfile.instance.ChangeParametor("IN");
		}

		if (!LobbyFooterController.IsFooterBackAndHomeOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		}
		changeShopBackButton();
		NextRootState(typeof(LLState_Lobby_ShopPoint));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M04_shop")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f);
	}

	public static void Event_ToQuest()
	{
	}

	/// <summary>
	/// Makes OnBackButtonShop the back action. The false flag is passed to SetBackButtonAction as
	/// is; the battle screen passes true.
	/// </summary>
	public static void changeShopBackButton()
	{
		APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
		{
			OnBackButtonShop();
		}, false);
	}

	/// <summary>
	/// Unlike Event_Select_Shop, it skips the IsChenged check and sets a reduced header or footer
	/// back to "IN" before entering the shop state.
	/// </summary>
	public static void Event_Select_LabToShop()
	{
		if (ParameterUserProfile.IsHeaderOnly()) { ParameterUserProfile.instance.ChangeParametor("IN"); }
		if (LobbyFooterController.IsFooterBackAndHomeOnly()) { SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN"); }
		NextRootState(typeof(LLState_Lobby_Shop));
		if (SystemBase<AudioManager2>.Instance.GetCurrentBGMName() != "M04_shop")
			SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f);
	}

	/// <summary>
	/// Sets a reduced header or footer back to "IN" and returns to the shop root state without
	/// touching the music.
	/// </summary>
	public static void OnBackButtonShop()
	{
		Debug.Log("call APEvent_Lobby_Shop OnBackButtonShop");
		if (ParameterUserProfile.IsHeaderOnly()) { ParameterUserProfile.instance.ChangeParametor("IN"); }
		if (LobbyFooterController.IsFooterBackAndHomeOnly()) { SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN"); }
		NextRootState(typeof(LLState_Lobby_Shop));
	}


	/// <summary>
	/// Master id of the item used first for stamina recovery; ridermedal is the item id whose name
	/// is shown when paid points are used instead.
	/// </summary>
	static int recover_itemid = 1;
	public static List<GetItemUserData> itemList { get { return OwnerProfileManager.itemList; } }
	/// <summary>
	/// Null when the list is missing or has no entry with recover_itemid. Otherwise it is the first
	/// such entry with a positive count, which is still null when every matching entry has num 0.
	/// </summary>
	public static GetItemUserData recoveritem { get { return (itemList == null || itemList.Where(c => c.mstId == recover_itemid).Count() <= 0) ? (null) : itemList.Find(c => (c.mstId == recover_itemid && c.num > 0)); } }
	static int ridermedal = 900;

	/// <summary>
	/// There are three outcomes. At max stamina an error is shown. With no usable item and too few
	/// paid points, the purchase screen is offered. Otherwise a confirm dialog names the cost.
	/// </summary>
	void Evemt_Select_RecoverStamina_Confirm()
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if (profile.stamina < profile.maxStamina)
		{
			if (recoveritem == null && profile.totalPaidPoint < APEvent_Lobby_Shop.RecoveryEnergyCost)
			{
				string[] ms = Messages.get(transform, "APEvent_Lobby.Eror_StoneNotEnough", APEvent_Lobby_Shop.RecoveryEnergyCost).Split(',');
				// Each message is split on commas into title, body, yes label and no label.
				DialogController.setActive(new string[] { ms[0], ms[1] }, new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ DialogController.selector.Yes, new DialogController.Customize() {
					text = ms[2],
					action = () => { DialogController.setActive(false); Evemt_Select_Purchese(); },
					}},
					{ DialogController.selector.No, new DialogController.Customize() {
					text = ms[3],
					action = () => { DialogController.setActive(false); },
					}},
				}, DialogRequestManager.Request.RequestType.message);
			}
			else
			{
				// With no recovery item, the dialog names item 900 and a count equal to
				// RecoveryEnergyCost; with the item, it names item 1 with a count of 1.
				int itemid = recoveritem == null ? ridermedal : recover_itemid;
				int itemnum = recoveritem == null ? APEvent_Lobby_Shop.RecoveryEnergyCost : 1;
				string[] ms = Messages.get(transform, "APEvent_Lobby.Evemt_Select_RecoverStamina_Confirm", ILoadJsonUserDefault<MstItem>.GetInstance().Get(itemid.ToString()).name, itemnum ).Split(',');

				DialogController.setActive(new string[] { ms[0], ms[1] }, new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ DialogController.selector.Yes, new DialogController.Customize() {
					text = ms[2],
					action = () => {
						// Stamina is checked again when Yes is pressed, since it may have refilled
						// while the dialog was open. If it is full, the dialog closes and the
						// confirm runs again to show the already-max message.
						if(profile.stamina < profile.maxStamina)
						{
							Event_Select_RecoverStamina();
						}else
						{
							DialogController.setActive(false);
							Evemt_Select_RecoverStamina_Confirm();
						}
					},}},
					{ DialogController.selector.No, new DialogController.Customize() {
					text = ms[3],
					action = () => { DialogController.setActive(false); },
					}},
				}, DialogRequestManager.Request.RequestType.message);
			}
		}
		else
		{
			string[] ms = Messages.get(transform, "APEvent_Lobby.RecoveryEnergyError_AlreadyMax").Split(',');
			DialogController.setActive(new string[] { ms[0], ms[1] }, new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ DialogController.selector.OK, new DialogController.Customize() {
					text = ms[2],
					action = () => { DialogController.setActive(false); },
					}},
				}, DialogRequestManager.Request.RequestType.message);
		}
	}



	/// <summary>
	/// Uses the same cost choice as the lobby confirm, but with _List message keys and no
	/// max-stamina check. Its purchase option changes state to LLState_Purchase directly instead of
	/// going through the purchase handler's guards.
	/// </summary>
	public void Evemt_Select_RecoverStamina_QuestBar_Confirm(object from)
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile;
		if (recoveritem == null && profile.totalPaidPoint < APEvent_Lobby_Shop.RecoveryEnergyCost)
		{
			string[] ms = Messages.get(transform, "APEvent_Lobby.Eror_StoneNotEnough_List", APEvent_Lobby_Shop.RecoveryEnergyCost).Split(',');
			DialogController.setActive(new string[] { ms[0], ms[1] }, new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ DialogController.selector.Yes, new DialogController.Customize() {
					text = ms[2],
					action = () => { DialogController.setActive(false); APEvent_Lobby_ChildBase.changeState(typeof(LLState_Purchase), true); },
					}},
					{ DialogController.selector.No, new DialogController.Customize() {
					text = ms[3],
					action = () => { DialogController.setActive(false); },
					}},
				}, DialogRequestManager.Request.RequestType.message);
		}
		else
		{
			int itemid = recoveritem == null ? ridermedal : recover_itemid;
			int itemnum = recoveritem == null ? APEvent_Lobby_Shop.RecoveryEnergyCost : 1;

			string[] ms = Messages.get(transform, "APEvent_Lobby.Evemt_Select_RecoverStamina_Confirm_List", ILoadJsonUserDefault<MstItem>.GetInstance().Get(itemid.ToString()).name, itemnum).Split(',');
			DialogController.setActive(new string[] { ms[0], ms[1] }, new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ DialogController.selector.Yes, new DialogController.Customize() {
					text = ms[2],
					action = () => { Event_Select_RecoverStamina(); },
					}},
					{ DialogController.selector.No, new DialogController.Customize() {
					text = ms[3],
					action = () => { DialogController.setActive(false); },
					}},
				}, DialogRequestManager.Request.RequestType.message);
		}
	}


	/// <summary>
	/// Reads the result message before the call. After LoadJsons_RecoveryEnergy completes, it
	/// reloads owner profile and monster data and then shows the three-part result dialog.
	/// </summary>
	void Event_Select_RecoverStamina()
	{
		DialogController.setActive(false);
		string[] message = Messages.get(transform, "APEvent_Lobby.Event_Select_RecoverStamina").Split(',');
		callAPI<LoadJsons_RecoveryEnergy>(() =>
		{
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
			MonsterManager.Reload(false);


			DialogController.setActive(new string[] { message[0], message[1] }, new Dictionary<DialogController.selector, DialogController.Customize>
				{
					{ DialogController.selector.OK, new DialogController.Customize() {
					text = message[2],
					action = () => { DialogController.setActive(false); },
					}},
				}, DialogRequestManager.Request.RequestType.message);
		});

	}

	public static bool checkNowState(string aStateName)
	{
		string stateName = null;
		return stateName == aStateName;
	}

	public static bool checkOldState(string aStateName)
	{
		string stateName = null;
		return stateName == aStateName;
	}


	/// <summary>
	/// The telegram is ignored; only the footer event display is refreshed.
	/// </summary>
	void Event_Update_FooterEvent(VALVORIASendMessageTelegram args)
	{
		LobbyFooterController.UpdateFooterEvent();
	}

	/// <summary>
	/// Stores the telegram's sending object as the root used by LobbyCharacterManager.
	/// </summary>
	void Attach_HomeCharacterAnchor(VALVORIASendMessageTelegram args)
	{
		LobbyCharacterManager.Instance.Root = args.gameObject;
	}
}
