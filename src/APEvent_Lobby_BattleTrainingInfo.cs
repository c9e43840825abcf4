/*
 * Handles the training info screen: starting a local tutorial battle for the selected training
 * stage, coming back to this screen via back, and a random-select event guarded by a lock flag.
 */
using UnityEngine;

public class APEvent_Lobby_BattleTrainingInfo : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Set by Event_Select_Random so that repeat calls return at once; only OnBackButtonBattle
	/// clears it.
	/// </summary>
	private bool _ChangeStatusLock;

    private void Event_Select_BattleStart()
    {
		SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle = true;
		// The tutorial quest id comes from the trainingId of the stage selected in
		// Lobby_TrainingBattleConfig.
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.TutorialQuestID = SingletonByMonoBehaviour<Lobby_TrainingBattleConfig>.Instance.SelectedStage.trainingId;
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
		SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
		return;
	}

    public void changeBattleBackButton()
    {
        SetBackButtonAction(delegate
        {
            OnBackButtonBattle();
        }, true);
    }

    public void OnBackButtonBattle()
    {
        Debug.Log("call APEvent_Lobby_BattleTrainingInfo OnBackButtonBattle {0}", new object[] { GetType() });
        if (!LobbyFooterController.IsFooterBackAndHomeOnly())
        {
            SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
        }
		// HasInstance is checked first, so the difficulty panel is hidden only when a
		// BattleSetting singleton exists.
		if (SingletonByMonoBehaviour<BattleSetting>.HasInstance())
		{
			SingletonByMonoBehaviour<BattleSetting>.Instance.HideCoopDifficulty();
		}
		_ChangeStatusLock = false;
        changeState(typeof(LLState_Lobby_BattleTrainingInfo), true);
    }

	private void Event_Select_Random()
	{
		if (_ChangeStatusLock)
		{
			return;
		}
		_ChangeStatusLock = true;
		Debug.Log("APEvent_Lobby_Battle.Event_Select_Random");
		return;
	}
}
