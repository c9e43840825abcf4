/*
 * Handles picks on the co-op info screen. A random pick switches to the co-op battle setting
 * state, hides the footer and routes the back button to a handler that returns to this screen.
 */
using UnityEngine;

public class APEvent_Lobby_BattleCoopInfo : APEvent_Lobby_ChildBase
{
	private bool _ChangeStatusLock;

	private void Event_Select_Random()
	{
		if (_ChangeStatusLock)
		{
			return;
		}
		// Blocks repeated picks until OnBackButtonBattle clears the flag.
		_ChangeStatusLock = true;
		Next_Battle_State();
	}

	private void Next_Battle_State()
	{
		changeState(typeof(LLState_Lobby_CoopBattleSetting));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeBattleBackButton();
	}

	public void changeBattleBackButton()
	{
		SetBackButtonAction(delegate
		{
			OnBackButtonBattle();
		});
	}

	public void OnBackButtonBattle()
	{
		Debug.Log("call APEvent_Lobby_BattleCoopInfo OnBackButtonBattle {0}", GetType());
		if (!LobbyFooterController.IsFooterBackAndHomeOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		}
		if (SingletonByMonoBehaviour<CoopBattleSetting>.HasInstance())
		{
			SingletonByMonoBehaviour<CoopBattleSetting>.Instance.HideCoopDifficulty();
		}
		// Cleared before returning, so the next random pick is accepted again.
		_ChangeStatusLock = false;
		changeState(typeof(LLState_Lobby_BattleCoopInfo));
	}
}
