/*
 * Handles the battle stage list. A chosen stage opens the event or coop info screen, sets the
 * footer to OUT, makes back return to the stage list, and hands the stage index and event flag to
 * Lobby_CoopBattleConfig. The button-list telegram passes its object to Lobby_BattleStageSelect,
 * which sets up the buttons.
 */
using UnityEngine;

public class APEvent_Lobby_BattleStageSelect : APEvent_Lobby_ChildBase
{
	public void Event_Select_Stage(string stageIndex, bool eventBattle)
	{
		if (eventBattle)
		{
			changeState(typeof(LLState_Lobby_BattleEventInfo), true);
		}
		else
		{
			changeState(typeof(LLState_Lobby_BattleCoopInfo), true);
		}
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		SetBackButtonAction(delegate
		{
			OnBackButtonBattle();
		}, true);
		SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.SelecteCoopStage(stageIndex, eventBattle);
	}

	public void OnBackButtonBattle()
	{
		Debug.Log("call APEvent_Lobby_BattleStageSelect OnBackButtonShop {0}", new object[] { GetType() });
        if (!LobbyFooterController.IsFooterBackAndHomeOnly())
        {
            SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
        }
		changeState(typeof(LLState_Lobby_BattleStageSelect), true);
	}

    private void Attach_ButtonList(VALVORIASendMessageTelegram args)
    {
        LocationEntityBase<Lobby_BattleStageSelect>.getInstance().InitializeButtonEvent(args.gameObject);
    }
}
