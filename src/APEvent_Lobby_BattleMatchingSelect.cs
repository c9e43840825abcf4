/*
 * Forwards matching events to the current Lobby_BattleMatchingSelect location instance. These
 * events start friend or league matches, end a friend match, close the matching dialog, open the
 * room creation dialog and attach labels.
 */
using UnityEngine;

public class APEvent_Lobby_BattleMatchingSelect : APEvent_Lobby_ChildBase
{
	private void EventSelectFriendMath()
	{
		LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().StartFriendMatch();
	}

	private void EventSelectLeagueRank()
	{
		LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().StartLeagueRankMath();
	}

	private void Event_Close_Matching_Dialog()
	{
		// Closing the dialog also restarts the M02_home BGM, even when no MatchingDialog is found.
		SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M02_home");
		MatchingDialog matchingDialog = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetComponentInChildren<MatchingDialog>();
		if (matchingDialog)
		{
			matchingDialog.CloseDialog();
		}
	}

	private void EventSelectCreateRoom()
	{
		// includeInactive lets a hidden dialog be found so that it can be shown.
		CreateFriendRoomDialog roomDialog = LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().GetComponentInChildren<CreateFriendRoomDialog>(includeInactive: true);
		if (roomDialog)
		{
			roomDialog.SetActive(true);
		}
	}

	private void EventSelectFriendMatchDialog()
	{
		LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().EndFriendMatch();
	}

	private void Attach(VALVORIASendMessageTelegram args)
	{
		LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().AttachLabel(args.gameObject);
	}

	private void AttachPlatinumBattle(VALVORIASendMessageTelegram args)
	{
		// The telegram's Parameter must parse as an integer, since int.Parse throws on any other
		// text.
		LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().AttachPlatinumBattle(args.gameObject, int.Parse(args.Parameter));
	}
}
