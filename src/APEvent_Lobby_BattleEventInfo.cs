/*
 * Handles picks on the event battle info screen. A random pick goes to the co-op battle setting
 * state and routes the back button back to this screen, with a lock flag blocking repeated picks
 * in between. The reward, ranking reward and ranking picks open their own states.
 */
using UnityEngine;

public class APEvent_Lobby_BattleEventInfo : APEvent_Lobby_ChildBase
{
	private bool _ChangeStatusLock;

	private VALVORIASendMessageTelegram _WebViewParameter;

	private void Event_Select_Random()
	{
		if (_ChangeStatusLock)
		{
			return;
		}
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
		// Cleared so the next random pick is accepted again.
		_ChangeStatusLock = false;
		changeState(typeof(LLState_Lobby_BattleEventInfo));
	}

	public void Event_Select_Reward()
	{
		// The page argument is built from the template and the selected stage's event id, so a
		// stage with no eventSubdueData cannot be used here.
		string arguments = StringExtension.Replacement("reward&eventId={0}", SingletonByMonoBehaviour<Lobby_CoopBattleConfig>.Instance.SelectedStage.eventSubdueData.eventId);
		LLState_WebPageBanner additionStateInstance = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();
		// A new web page banner state becomes the additive state only when
		// getAdditionStateInstance finds none already attached.
		if (additionStateInstance == null)
		{
			BannerList bannerList = new BannerList();
			bannerList.SubCategory = arguments;
			BackGroundFrame.additive_state = new LLState_WebPageBanner(bannerList);
		}
	}

	public void Event_Select_RankingReward()
	{
		changeState(typeof(LLState_Lobby_BattleShowRankingReward));
	}

	public void Event_Select_Ranking()
	{
		changeState(typeof(LLState_Lobby_BattleShowRanking));
	}
}
