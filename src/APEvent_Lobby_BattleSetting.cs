/*
 * Handles the lobby's battle-setting screen events: moving to the pilot, large, lists and matching
 * sub-states, starting coop, tutorial or offline battles, and the BP recovery flow. After each
 * sub-state switch, changeBattleBackButton sets the back button to return to the battle-setting
 * state. That state's own back action then chooses the event, coop or plain battle screen from the
 * static flags on LLState_Lobby_BattleSetting. BP recovery starts in Event_Select_UseBPCharge,
 * which opens a use-item or buy-item dialog. Using an item raises a loading indicator under
 * LoadKey, which the UseBPRecoverItem coroutine clears once its server calls and reloads finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class APEvent_Lobby_BattleSetting : APEvent_Lobby_ChildBase
{
    /// <summary>
    /// The same key is used when the indicator is shown by the use-item button and when
    /// UseBPRecoverItem hides it, so the two calls must match.
    /// </summary>
    private const string LoadKey = "CallBPRecoverAPI";

    private void Battle_Select_Pilot()
    {
        // Pilot and large selection do nothing during the tutorial, while Battle_Select_Lists has
        // no such check.
        if (Account.IsTutorial)
            return;
        changeState(typeof(LLState_Lobby_BattlePilot), true);
        changeBattleBackButton();
    }

    private void Battle_Select_Large()
    {
        if (Account.IsTutorial)
            return;
        changeState(typeof(LLState_Lobby_BattleLarge), true);
        changeBattleBackButton();
    }

	private void Battle_Select_Lists()
	{
		changeState(typeof(LLState_Lobby_BattleLists), true);
		changeBattleBackButton();
	}
    private void Event_Select_BattleStart()
    {
		// The start logic is built as a lambda and run at once. In coop mode it either starts a
		// local tutorial battle, when Account.IsBattleSetting is set, or opens the coop difficulty
		// choice. Otherwise it moves to the matching-select state.
		Action act = () => 
		{
			if (LLState_Lobby_BattleSetting.coopBattle)
			{
				if (Account.IsBattleSetting)
				{
					SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle = true;
					// The tutorial quest id is fixed at 100 here, while the training info screen
					// takes it from the selected stage.
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.TutorialQuestID = 100;
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
					SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
				}
				else
				{
					SingletonByMonoBehaviour<BattleSetting>.Instance.ShowCoopDifficulty();
				}
			}
			else
			{
				changeState(typeof(LLState_Lobby_BattleMatchingSelect), true);
				changeBattleBackButton();
			}
		};
		act();
		return;
    }

    protected override Type backState()
    {
        return typeof(LLState_Lobby_Battle);
    }

    /// <summary>
    /// Called after each move into a sub-state so that back leads to OnBackButtonBattleSetting
    /// rather than straight out of the battle screens.
    /// </summary>
    public void changeBattleBackButton()
    {
        SetBackButtonAction(delegate
        {
            OnBackButtonBattleSetting();
        }, true);
    }

    public void OnBackButtonBattleSetting()
    {
        changeState(typeof(LLState_Lobby_BattleSetting), true);
        // The flags are read when back is pressed, not when the action is installed. Event and
        // coop go to their info screens and switch the footer to OUT. The plain path switches it
        // to IN and makes LLState_Lobby_Battle the root state. The footer is changed only when it
        // currently shows just back and home.
        SetBackButtonAction(delegate
        {
            SingletonByMonoBehaviour<BattleSetting>.Instance.HideCoopDifficulty();
            if (LLState_Lobby_BattleSetting.eventBattle)
            {
                if (LobbyFooterController.IsFooterBackAndHomeOnly())
                {
                    SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
                }
                changeState(typeof(LLState_Lobby_BattleEventInfo), true);
            }
            else if (LLState_Lobby_BattleSetting.coopBattle)
            {
                if (LobbyFooterController.IsFooterBackAndHomeOnly())
                {
                    SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
                }
                changeState(typeof(LLState_Lobby_BattleCoopInfo), true);
            }
            else
            {
                if (LobbyFooterController.IsFooterBackAndHomeOnly())
                {
                    SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
                }
                NextRootState(typeof(LLState_Lobby_Battle));
            }
        }, true);
		// The entity is checked for existence before GetActive, so nothing happens when no
		// matching-select panel is loaded.
		if (LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance() && LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetActive())
		{
			LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().SetActive(false);
		}
    }

    private void Attach_RecavaryNum(VALVORIASendMessageTelegram args)
    {
        // The telegram is ignored when no Lobby_BattleSetting entity is present.
        if (LocationEntityBase<Lobby_BattleSetting>.getInstance() == null)
        {
            return;
        }
        LocationEntityBase<Lobby_BattleSetting>.getInstance().SetRecoveryCountObject(args.gameObject);
    }

    private void ShowDialog_UseBPRecoverItem(GetItemUserData _item, bool _from_button = false)
    {
        // The message takes the item count and the count after one use, for example 3 and 2 for
        // three items. It is split on commas: the first two parts go to setActive and parts 2 and
        // 3 label the FIRST and SECOND buttons. The text must therefore give at least four parts
        // and cannot contain commas of its own.
        string[] text = Messages.get(LocationEntityBase<Lobby_BattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.NotEnough", _item.num, _item.num - 1).Split(',');
        if (_from_button)
        {
            text = Messages.get(LocationEntityBase<Lobby_BattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.FromButton.NotEnough", _item.num, _item.num - 1).Split(',');
        }
        DialogController.setActive(text[0], text[1], new Dictionary<DialogController.selector, DialogController.Customize>
	    {
	        {
	            DialogController.selector.FIRST, 
                new DialogController.Customize {
	                text = text[2], 
	                action = delegate
	                {
	                    // Confirming shows the loading indicator, starts the recovery coroutine on
	                    // this component and closes the dialog.
	                    LoadBase.isLoading(true, LoadKey);
	                    StartCoroutine(UseBPRecoverItem());
	                    DialogController.setActive(false);
	                }
	            }
	        }, 
            {
	            DialogController.selector.SECOND, 
                new DialogController.Customize {
	                text = text[3], 
	                action = delegate
	                {
	                    DialogController.setActive(false);
	                }
	            }
	        }
	    });
    }

    private IEnumerator UseBPRecoverItem()
    {
        // Each loader is added fresh with ReAddingComponent and polled once per frame until
        // loaded, so the event user data is fetched only after the recovery call has finished.
        LoadJsons_RecoveryEventBattlePoint json = gameObject.ReAddingComponent<LoadJsons_RecoveryEventBattlePoint>();
        while (!json.isLoaded())
        {
            yield return 0;
        }
        LoadJsons_GetEventUserData json2 = gameObject.ReAddingComponent<LoadJsons_GetEventUserData>();
        while (!json2.isLoaded())
        {
            yield return 0;
        }
        // Both reloads are started before either is awaited, so they run together. The waits also
        // cover the case where a manager instance does not exist yet.
        OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
        MonsterManager.Reload(false);
        while (LocationEntityBase<OwnerProfileManager>.getInstance() == null || !LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload())
        {
            yield return 0;
        }
        while (LocationEntityBase<MonsterManager>.getInstance() == null || !LocationEntityBase<MonsterManager>.getInstance().isFinishReload())
        {
            yield return 0;
        }
        LoadBase.isLoading(false, LoadKey);
        string[] text;
        // Only the status value 2000004 from the recovery call shows the failure text; any other
        // status shows the success text.
        if (json.data_status == 2000004)
        {
            text = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.Recover.Failed").Split(',');
        }
        else
        {
            text = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.Recover.Success").Split(',');
        }
        DialogController.setActive(text[0], text[1], new Dictionary<DialogController.selector, DialogController.Customize>
	    {
	        {
	            DialogController.selector.THIRD, 
                new DialogController.Customize {
	                text = text[2], 
	                action = delegate
	                {
	                    DialogController.setActive(false);
	                }
	            }
	        }
	    });
    }

    private void ShowDialog_BuyBPRecoverItem(bool _from_button = false)
    {
        string[] text = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.ItemNotHave").Split(',');
        if (_from_button)
        {
            text = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.FromButton.ItemNotHave").Split(',');
        }
        DialogController.setActive(text[0], text[1], new Dictionary<DialogController.selector, DialogController.Customize>
	    {
	        { 
                DialogController.selector.FIRST, 
                new DialogController.Customize { text = text[2], action = delegate 
                {
	                // The footer is set to OUT unless it is back-and-home-only or already in the
	                // LAB_IN state. Then the shop back handler is installed and the root state
	                // becomes the item-recovery shop.
	                if (!LobbyFooterController.IsFooterBackAndHomeOnly() && !SystemBase<LobbyFooterController>.Instance.IsParamter("LAB_IN"))
	                {
	                    SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
	                }
	                SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER", null);
	                APEvent_Lobby_ChildBase.SetBackButtonAction(new Action(APEvent_Lobby.OnBackButtonShop), false);
	                APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_ShopItemRecovery));
	                // The shop BGM is started only when a different track is playing, so a shop
	                // theme that is already playing is not restarted.
	                if ("M04_shop" != SystemBase<AudioManager2>.Instance.GetCurrentBGMName())
	                {
	                    SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M04_shop", true, 60f, null, null);
	                }
	                DialogController.setActive(false);
	            }}
	        }, 
            { 
                DialogController.selector.SECOND, 
                new DialogController.Customize { 
                    text = text[3], 
                    action = delegate { DialogController.setActive(false); }
                }
            }
	    });
    }

    private void Event_Select_UseBPCharge()
    {
        // Recovery is offered only below the cap. For example, BP 3 of BPMax 5 opens the use
        // dialog if the owner profile has a recovery item, or the buy dialog if it is null, while
        // BP 5 of 5 shows the already-max notice.
        if (SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BP < SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.BPMax)
        {
            GetItemUserData userBPRecoveryItem = LocationEntityBase<OwnerProfileManager>.getInstance().UserBPRecoveryItem;
            if (userBPRecoveryItem != null)
            {
                ShowDialog_UseBPRecoverItem(userBPRecoveryItem, _from_button: true);
            }
            else
            {
                ShowDialog_BuyBPRecoverItem(_from_button: true);
            }
        }
        else
        {
            string[] text = Messages.get(LocationEntityBase<Lobby_CoopBattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.BP.Recover.AlreadyMax").Split(',');
            DialogController.setActive(text[0], text[1], new Dictionary<DialogController.selector, DialogController.Customize>
	        {
	            {
	                DialogController.selector.THIRD, 
                    new DialogController.Customize {
	                    text = text[2], 
	                    action = delegate
	                    {
	                        DialogController.setActive(false);
	                    }
	                }
	            }
	        });
        }
    }

	private void Event_Select_OfflineBattleStart()
	{
		// Starts a plain offline battle; unlike the coop tutorial path, the tutorial flag and
		// quest id are not set on the new instance.
		SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
		return;
	}
}
