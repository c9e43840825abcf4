/*
 * Handles confirmation on the pilot screen. After BattlePilot.SetPilot, it moves to the co-op or
 * the normal battle setting state, hides the footer and installs a back handler. That handler
 * picks its target by the event battle flag, then by whether a co-op setting location exists, and
 * otherwise returns to the root battle state.
 */
using UnityEngine;

internal class APEvent_Lobby_BattlePilot : APEvent_Lobby_ChildBase
{
	protected void Event_Select_Ok()
	{
		BattlePilot.SetPilot();
		if (LocationEntityBase<Lobby_CoopBattleSetting>.getInstance())
		{
			changeState(typeof(LLState_Lobby_CoopBattleSetting));
		}
		else
		{
			changeState(typeof(LLState_Lobby_BattleSetting));
		}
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
		Debug.Log("call APEvent_Lobby_BattlePilot OnBackButtonBattle {0}", GetType());
		if (LLState_Lobby_BattleSetting.eventBattle)
		{
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
			}
			changeState(typeof(LLState_Lobby_BattleEventInfo));
		}
		else if (LocationEntityBase<Lobby_CoopBattleSetting>.getInstance())
		{
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
			}
			changeState(typeof(LLState_Lobby_BattleCoopInfo));
		}
		else
		{
			// In each branch the footer parameter changes only when the footer is in
			// back-and-home-only mode.
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
			}
			APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Battle));
		}
	}
}
