/*
 * Handles battle-screen selections. Random, Team and Trial share Next_Battle_State, which enters
 * the battle setting state with the coop and ranking flags cleared, sets the footer "OUT" and
 * installs a back action returning to the battle root state. Coop and Training enter their own
 * selection states with the same back action. Help locks the footer and, once no other guide runs,
 * starts the battle player guide with the unlock as its callback; without a coroutine root it
 * unlocks at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class APEvent_Lobby_Battle : APEvent_Lobby_ChildBase
{
	void Event_Select_Random()
	{
		Debug.Log("APEvent_Lobby_Battle.Event_Select_Random");
		Next_Battle_State ();

    }

	void Event_Select_Team()
	{

		Next_Battle_State();

	}


	void Event_Select_Coop()
	{
		changeState(typeof(LLState_Lobby_BattleStageSelect), true);
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeBattleBackButton();
	}

	void Event_Select_Training()
	{
		changeState(typeof(LLState_Lobby_BattleTrainingSelect), true);
		changeBattleBackButton();
	}

	void Event_Select_Help()
	{
		SystemBase<LobbyFooterController>.Instance.ExecuteLock();
		var action = new Action(() =>
		{
			SystemBase<LobbyFooterController>.Instance.ExecuteUnLock();
		});
		var guideCorutine = Coroutine_CallActive_GuideWait(action);
		if (PlayerGuide.CorutineRoot)
		{
			PlayerGuide.CorutineRoot.StartCoroutine(guideCorutine);
		}
		else
		{
			action();
		}
	}

	System.Collections.IEnumerator Coroutine_CallActive_GuideWait(Action action)
	{
		var guideName = ".PGuide_Battle";
		if (guideName == null)
		{
			yield break;
		}
		if (string.IsNullOrEmpty(guideName))
		{
			yield break;
		}

		// Yields one frame per pass until no player guide is executing.
		while (APEvent_PlayerGuide.IsPlayerGuideExec())
		{
			yield return true;
		}
		APEvent_PlayerGuide.OnPlayerGuide(guideName, true, action, true);
	}


    void Event_Select_Trial()
    {

        Next_Battle_State ();
  
    }

		void Next_Battle_State()
		{

			changeState(typeof(LLState_Lobby_BattleSetting), true);
			LLState_Lobby_BattleSetting.coopBattle = false;
			LLState_Lobby_BattleSetting.rankingBattle = false;
			SystemBase<LobbyFooterController>.Instance.ChangeParametor ("OUT");
			changeBattleBackButton();
		}

	public void changeBattleBackButton()
	{
		APEvent_Lobby_ChildBase.SetBackButtonAction(() =>
		{
			OnBackButtonBattle();
		}, true);
	}

		public void OnBackButtonBattle()
		{
			Debug.Log("call APEvent_Lobby_Shop OnBackButtonShop {0}", GetType());
			if (LobbyFooterController.IsFooterBackAndHomeOnly()) { SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN"); }
			// HideCoopDifficulty is called only when a BattleSetting instance exists.
			if (SingletonByMonoBehaviour<BattleSetting>.HasInstance())
			{
				SingletonByMonoBehaviour<BattleSetting>.Instance.HideCoopDifficulty();
			}
			NextRootState(typeof(LLState_Lobby_Battle));
		}
}
