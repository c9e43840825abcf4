/*
 * Drives the matching progress dialog through a fixed sequence of situations. Each Update checks
 * the Photon connection, room join or member count for the current situation, advances it and
 * swaps the info label to the next message. The cancel button appears after the interval or once
 * the room is joined. While searching, the member label shows current and maximum members.
 */
using System;
using UnityEngine;

public class MatchingDialog : SingletonByMonoBehaviour<MatchingDialog>
{
	UILabel _MemberNumber;
	UILabel _Countcounting;
	UILabel _MatchingInfo;

	[SerializeField]
	string[] _MatchingInfoString;
	[SerializeField]
	string _MemberNumberFormat;
	enum MatchingSituation
	{
		None,
		ConnectServer,
		JoinRoom,
		SearchMember,
		FoundMember,
	}
	[SerializeField]
	MatchingSituation _Situation = MatchingSituation.None;

	IntervalController _ShowCancelButtonTime = new IntervalController();
	UIButton _CancelButton;
	public void OnEnable()
	{
		// Unity calls OnEnable before Start on first activation, while these references are still
		// null, so only later re-openings reset the dialog here.
		if (_CancelButton == null ||
			_MemberNumber == null)
		{
			return;
		}

		_CancelButton.SetActive(false);
		_MemberNumber.SetActive(false);
		_Situation = MatchingSituation.None;
		// Shows the first info message and moves the situation from None to ConnectServer.
		UpdateSituation();
		_ShowCancelButtonTime.CountDownReset();
	}

	public void Start()
	{
		_MemberNumber = gameObject.GetComponentFromTarget<UILabel>("member_number");
		_Countcounting = gameObject.GetComponentFromTarget<UILabel>("countcounting");
		_MatchingInfo = gameObject.GetComponentFromTarget<UILabel>("Label");
		_CancelButton = gameObject.GetComponentFromTarget<UIButton>("btn_cancel");
		_MatchingInfoString = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "MatchingDialog.MatchingInfo").Split(',');
		_MemberNumberFormat = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "MatchingDialog.MemberNumber");
		_ShowCancelButtonTime.Interval = 5.0f;

		if (_Countcounting != null)
		{
			_Countcounting.SetActive(false);
		}

		// Start runs while active, so the dialog deactivates itself here to begin closed.
		base.gameObject.SetActive(false);
		_CancelButton.SetActive(false);
		_MemberNumber.SetActive(false);
		_Situation = MatchingSituation.None;
		UpdateSituation();
	}

	public void Update()
	{
		if (!BattleSystemManager.HasInstance())
		{
			return;
		}

		if (PhotonController.Instance == null)
		{
			return;
		}

		if (!MatchingController.HasInstance())
		{
			return;
		}

		switch (_Situation)
		{
			case MatchingSituation.ConnectServer:
				// Relies on enum order: any state from ConnectedToServer to Joined counts
				// as connected.
				if (PhotonController.ConnectState >= PhotonController.PhotonConnectState.ConnectedToServer &&
					PhotonController.ConnectState <= PhotonController.PhotonConnectState.Joined)
				{
					UpdateSituation();
				}

				if (_ShowCancelButtonTime.CountDownTime(false) &&
					!_CancelButton.GetActive())
				{
					_CancelButton.SetActive(true);
				}
				break;
			case MatchingSituation.JoinRoom:
				if (PhotonController.ConnectState == PhotonController.PhotonConnectState.Joined)
				{
					_CancelButton.SetActive(true);
					_MemberNumber.SetActive(true);
					UpdateSituation();
				}

				if (_ShowCancelButtonTime.CountDownTime(false) &&
					!_CancelButton.GetActive())
				{
					_CancelButton.SetActive(true);
				}
				break;
			case MatchingSituation.SearchMember:
				// Once the room is full, the cancel button and counter are hidden and the
				// situation moves to FoundMember, where Update does nothing further.
				if (PhotonController.MemberCount == MatchingController.Instance.RoomInfo.roomUserMaxCount)
				{
					_CancelButton.SetActive(false);
					_MemberNumber.SetActive(false);
					UpdateSituation();
				}

				_MemberNumber.text =
					_MemberNumberFormat.Replacement(PhotonController.MemberCount,
						MatchingController.Instance.RoomInfo.roomUserMaxCount);
				break;
			case MatchingSituation.FoundMember:
				break;
		}
	}

	public void UpdateSituation()
	{
		// Post-increment means the message index is the situation before advancing: None shows
		// entry 0, ConnectServer entry 1, JoinRoom entry 2 and SearchMember entry 3. The situation
		// still advances when the list is too short, and the label keeps its old text.
		var setSituationNum = (int)_Situation++;
		if (_MatchingInfoString.Length <= setSituationNum)
		{
			return;
		}
		_MatchingInfo.text = _MatchingInfoString[setSituationNum];
	}

	public void CloseDialog()
	{
		if (BattleSystemManager.HasInstance())
		{
			// The online battle flag is cleared only when the battle manager exists; the dialog
			// hides either way.
			BattleSystemManager.Instance.IsOnlineBattle = false;
		}
		base.gameObject.SetActive(false);
	}
}
