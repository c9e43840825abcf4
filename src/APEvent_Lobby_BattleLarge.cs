/*
 * Handles confirmation on the large selection screen. After BattleLarge.SetTelmerioLarge, it moves
 * to the co-op or the normal battle setting state, hides the footer and installs a back handler.
 * That handler chooses its target by the event battle flag first, then by whether a co-op setting
 * location exists, and otherwise returns to the root battle state.
 */
using UnityEngine;

internal class APEvent_Lobby_BattleLarge : APEvent_Lobby_ChildBase
{
	protected void Event_Select_Ok()
	{
		BattleLarge.SetTelmerioLarge();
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
		Debug.Log("call APEvent_Lobby_BattleLarge OnBackButtonBattle {0}", GetType());
		if (LLState_Lobby_BattleSetting.eventBattle)
		{
			if (!LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
			}
			changeState(typeof(LLState_Lobby_BattleEventInfo));
		}
		else if (LocationEntityBase<Lobby_CoopBattleSetting>.getInstance())
		{
			if (!LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
			}
			changeState(typeof(LLState_Lobby_BattleCoopInfo));
		}
		else
		{
			// Only the branch that goes back to the root battle state sends the footer IN; the
			// other two branches send it OUT.
			if (LobbyFooterController.IsFooterBackAndHomeOnly())
			{
				SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
			}
			APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Battle));
		}
	}
}
