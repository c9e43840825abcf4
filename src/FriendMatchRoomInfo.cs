/*
 * Shows one friend match room as a list entry. Assigning RoomInfo caches the child widgets on
 * first use, then fills the host's name, league points, icon, emblem, lock mark and member slots
 * from that room. The room button passes this entry to the lobby's EnteringRoom, and the player
 * button opens the friend profile dialog for the room's user.
 */
using UnityEngine;

public class FriendMatchRoomInfo : MonoBehaviour
{
	private const int MemberMax = 4;

	private FriendRoomInfo _RoomInfo;
	public FriendRoomInfo RoomInfo
	{
		get { return _RoomInfo; }
		set
		{
			// Setting null stores null but leaves the displayed widgets unchanged, because the
			// refresh returns early.
			_RoomInfo = value;
			InternalCall_SetRoomInfo(_RoomInfo);
		}
	}

	int _MemberLimit;
	int _MemberCount;

	UILabel _LeaguePoint;
	UISprite _Emblem;
	UILabel _PlayerName;

	UISprite _UseTelmerioIcon;
	UISprite[] _MemberIcon = new UISprite[MemberMax];
	GameObject _RoomLockIcon;

	GameObject _EnteringRoomButton;

	bool _IsInitialize = false;
	private void InternalCall_SetRoomInfo(FriendRoomInfo info)
	{
		if (info == null) return;

		InternalCall_Initialize();

		// The limit must be set before the count, because the count loop only walks the first
		// _MemberLimit slots.
		InternalCall_SetMemberLimit(info.maxUsers);
		InternalCall_SetMemberCount(info.joinUsers);

		_PlayerName.text = info.userData.nickname;
		_LeaguePoint.text = info.userData.leaguePoint.ToString();
		UtilityUI.SetMstMonsterIcon(_UseTelmerioIcon, info.userData.inventoryId.ToString());
		UtilityUI.SetLeagueEmblemIcon(_Emblem, info.userData.leagueRank.ToString());

		// Only the value 1 shows the lock icon; any other value hides it.
		if (info.needPassword == 1)
		{
			_RoomLockIcon.SetActive(true);
		}
		else
		{
			_RoomLockIcon.SetActive(false);
		}
	}

	GameObject _ProfileButton;
	void InternalCall_Initialize()
	{
		if (_IsInitialize) return;

		_PlayerName = gameObject.GetComponentFromTarget<UILabel>("Label_name");
		_UseTelmerioIcon = gameObject.GetComponentFromTarget<UISprite>("icon");
		_Emblem = gameObject.GetComponentFromTarget<UISprite>("emblem");
		_LeaguePoint = gameObject.GetComponentFromTarget<UILabel>("Label_point");

		_RoomLockIcon = gameObject.FindGameObject("btn_room/lock");

		_EnteringRoomButton = gameObject.FindGameObject("btn_room");
		_ProfileButton = gameObject.FindGameObject("btn_player");

		// Handlers are passed by name as strings, so these strings must match the method names
		// below.
		LPDNGUI.SetEventTrigger(_EnteringRoomButton, this, "InternalCall_EnteringRoom");
		LPDNGUI.SetEventTrigger(_ProfileButton, this, "InternalCall_ShowFriendProfile");

		// Counts from 1 so child names are built from 1 through MemberMax, while the sprites fill
		// array slots 0 through 3.
		for (int iconCount = 1; iconCount <= MemberMax; iconCount++)
		{
			_MemberIcon[iconCount - 1] = gameObject.GetComponentFromTarget<UISprite>("member_{0:00}".Replacement(iconCount));
		}

		_IsInitialize = true;
	}

	private void InternalCall_SetMemberLimit(int number)
	{
		_MemberLimit = number;

		// Slots below the limit are shown and the rest hidden; maxUsers 3 shows slots 0 to 2 and
		// hides slot 3.
		for (int iconCount = 0; iconCount < MemberMax; iconCount++)
		{
			if (iconCount < _MemberLimit)
			{
				_MemberIcon[iconCount].SetActive(true);
			}
			else
			{
				_MemberIcon[iconCount].SetActive(false);
			}
		}
	}

	private void InternalCall_SetMemberCount(int number)
	{
		_MemberCount = number;

		// Filled slots get the on sprite; with limit 3 and joinUsers 2, slots 0 and 1 are on and
		// slot 2 is off.
		for (int iconCount = 0; iconCount < _MemberLimit; iconCount++)
		{
			if (iconCount >= _MemberCount)
			{
				_MemberIcon[iconCount].spriteName = "battle_friendmatch_off";
			}
			else
			{
				_MemberIcon[iconCount].spriteName = "battle_friendmatch_on";
			}
		}
	}

	void InternalCall_EnteringRoom()
	{
		LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().EnteringRoom(this);
	}

	void InternalCall_ShowFriendProfile()
	{
		// Returns without change when the lobby disallows profiles or the profile dialog is
		// already active.
		if(!LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().CanShowFriendProfile)
		{
			return;
		}

		if (FriendProfileDialog.getInstance().GetActive())
		{
			return;
		}
		
		FriendProfileDialog.SetActive(true, _RoomInfo.userData);
	}
}
