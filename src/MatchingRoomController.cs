/*
 * Runs the matching-room phase of an online battle. It loads the room and matching settings,
 * connects to Photon and joins a team room, then places each member in a numbered window. Clients
 * exchange '|'-separated MatchingRoomSync messages for player data, ready state, stamps, window
 * allocation and timeouts. TransitionMatchingRoom drives the sequence with coroutines until the
 * whole team is ready; RequestMatcingRoom then moves the team into a shared room and either
 * advances the process or brings everyone back to the team room. Window occupancy is one bitmask
 * byte per team in _TeamWindowUseList, and each client updates its own copy from received
 * messages. While a room change is pending, _OldRoomInfo holds the previous room and the RoomInfo
 * property returns it instead of _RoomInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

/// <summary>
/// Reached through SingletonByMonoBehaviour&lt;MatchingRoomController&gt;.Instance, which
/// PlayerInfoData also uses to read the room and the current character data.
/// </summary>
public class MatchingRoomController : SingletonByMonoBehaviour<MatchingRoomController>
{
    /// <summary>
    /// One member's window data, filled from the local profile (SetSelfData), from a battle member
    /// record (SetData) or from a received PlayerInfo message (SetReceiveData). CrateSyncData turns
    /// it back into message fields.
    /// </summary>
    [Serializable]
    public class PlayerInfoData
    {
        /// <summary>
        /// Window index of the member; -1 means no window has been assigned yet, and CreateSelfData
        /// keeps waiting while the self data still holds it.
        /// </summary>
        [SerializeField] private int              _UniqueId  = -1;
        [SerializeField] private int              _TeamId;
	    [SerializeField] private string           _NickName;
        [SerializeField] private int              _InventoryId;
        [SerializeField] private int              _SubPilotId;
        [SerializeField] private int              _DegreeId;
        [SerializeField] private int              _LeaguePoint;
        [SerializeField] private int              _BattleStrength;
        [SerializeField] private int              _LeagueRank;
        [SerializeField] private int              _SkinId;
        [SerializeField] private bool             _IsRaedy;
        [SerializeField] private bool             _TeamHostUser;
        /// <summary>
        /// Three sub-part slots; CrateSyncData and SetReceiveData always carry exactly three values
        /// for them.
        /// </summary>
        [SerializeField] private int[]            _PartsIds = new int[3];
        [SerializeField] private string           _GameuserId;

        /// <summary>
        /// Index is the window number and, with IsRaedy, the only settable property; a
        /// ResponseWindowId message sets it on a fresh object before the remaining fields are
        /// filled.
        /// </summary>
        public int  Index            { get { return _UniqueId;        } set { _UniqueId = value; } }
        public int  TeamId           { get { return _TeamId; } }
	    public string NickName       { get { return _NickName; } }
        public string GameuserId     { get { return _GameuserId;      } }
        public int InventoryId       { get { return _InventoryId; } }
        public int SubPilotId        { get { return _SubPilotId; } }
        public int DegreeId          { get { return _DegreeId; } }
        public int LeaguePoint       { get { return _LeaguePoint; } }
        public int BattleStrength    { get { return _BattleStrength; } }
        public int LeagueRank        { get { return _LeagueRank;      } }
        public int SkinId            { get { return _SkinId;          } }
        public int[] PartsIds        { get { return _PartsIds;        } }
        public bool IsRaedy      { get { return _IsRaedy; } set { _IsRaedy = value; } }

        /// <summary>
        /// Fills every field except the window index from the local profile, the account and the
        /// controller's current character data, and clears ready. Team id comes through the
        /// RoomInfo property, so during a room change it is the old team room's team.
        /// </summary>
        public void SetSelfData()
        {
            _TeamId        = SingletonByMonoBehaviour<MatchingRoomController>.Instance.RoomInfo.teamId;
            _NickName      = ParameterUserProfile.OwnerProfile.nickname;
            _GameuserId    = Account.Param.gameuser_id;
            _InventoryId   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.mstId;
            _SkinId        = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.skinId;
            _SubPilotId    = ParameterUserProfile.OwnerProfile.useSubPilotId;
            _DegreeId      = ParameterUserProfile.OwnerProfile.titleId;
            _LeaguePoint   = ParameterUserProfile.OwnerProfile.leaguePoint;
            // Battle strength is computed from the current character data together with its level.
            _BattleStrength= StatusCalculation.CalcBattleStrength(SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData, SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.level);
            _LeagueRank    = ParameterUserProfile.OwnerProfile.leagueRank;
            _PartsIds[0]   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.subPartsId_1;
            _PartsIds[1]   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.subPartsId_2;
            _PartsIds[2]   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.subPartsId_3;
            _IsRaedy       = false;
        }

        /// <summary>
        /// Same as the parameterless overload but also overwrites the window index; the
        /// controller's host path calls it with 0.
        /// </summary>
        public void SetSelfData(int uniqueId)
        {
            _UniqueId      = uniqueId;
            _TeamId        = SingletonByMonoBehaviour<MatchingRoomController>.Instance.RoomInfo.teamId;
            _NickName      = ParameterUserProfile.OwnerProfile.nickname;
            _GameuserId    = Account.Param.gameuser_id;
            _InventoryId   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.mstId;
            _SkinId        = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.skinId;
            _SubPilotId    = ParameterUserProfile.OwnerProfile.useSubPilotId;
            _DegreeId      = ParameterUserProfile.OwnerProfile.titleId;
            _LeaguePoint   = ParameterUserProfile.OwnerProfile.leaguePoint;
            _BattleStrength= StatusCalculation.CalcBattleStrength(SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData, SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.level);
            _LeagueRank    = ParameterUserProfile.OwnerProfile.leagueRank;
            _PartsIds[0]   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.subPartsId_1;
            _PartsIds[1]   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.subPartsId_2;
            _PartsIds[2]   = SingletonByMonoBehaviour<MatchingRoomController>.Instance._UseTelmerioData.subPartsId_3;
            _IsRaedy       = false;
        }

        /// <summary>
        /// Copies a battle member record into the given window index; TeamSort uses it once the
        /// full member list is known.
        /// </summary>
        public void SetData(int index, BattleMemberData data)
        {
            _TeamId        = data.team;
            _UniqueId      = index;
            _NickName      = data.nickname;
            _GameuserId    = data.gameuserId;
            _InventoryId   = data.mstId;
            _SkinId        = data.skinId;
            _SubPilotId    = data.subPilotId;
            _DegreeId      = data.titleId;
            _LeaguePoint   = data.leaguePoint;
            _LeagueRank    = data.leagueRank;
            _BattleStrength= StatusCalculation.CalcBattleStrength(data);
            _IsRaedy       = false;
            // One equip id per part; with fewer than three parts the remaining slots keep their
            // earlier values, and the three-slot array allows at most three parts.
            for (int i = 0; i < data.parts.Count; ++i)
            {
                _PartsIds[i] = data.parts[i].equipId;
            }
        }

        /// <summary>
        /// Field order here must match SetReceiveData, which reads after the type and window index
        /// the sender puts in front: team [3], nickname [4], inventory [5], sub pilot [6], degree
        /// [7], league point [8], rank [9], skin [10], parts [11] to [13], ready [14], game user id
        /// [15], battle strength [16]. Moving one field shifts every later index.
        /// </summary>
        public string CrateSyncData()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(_TeamId).Append("|");
            builder.Append(_NickName).Append("|");
            builder.Append(_InventoryId).Append("|");
            builder.Append(_SubPilotId).Append("|");
            builder.Append(_DegreeId).Append("|");
            builder.Append(_LeaguePoint).Append("|");
            builder.Append(_LeagueRank).Append("|");
            builder.Append(_SkinId).Append("|");
            builder.Append(_PartsIds[0]).Append("|");
            builder.Append(_PartsIds[1]).Append("|");
            builder.Append(_PartsIds[2]).Append("|");
            // A bool appends as True or False, which bool.Parse on the receiving side accepts.
            builder.Append(_IsRaedy).Append("|");
            builder.Append(_GameuserId).Append("|");
            builder.Append(_BattleStrength);
            return builder.ToString();
        }

        /// <summary>
        /// Expects the split message with [1] the type, [2] the sender's window index and [3] to
        /// [16] the fourteen fields from CrateSyncData. A short array or an unparsable number
        /// throws, which InternalCall_ReceiveData catches and logs.
        /// </summary>
        public void SetReceiveData(string[] parameters)
        {
            _UniqueId       = int.Parse(parameters[2]);
            _TeamId         = int.Parse(parameters[3]);
            _NickName       = parameters[4];
            _InventoryId    = int.Parse(parameters[5]);
            _SubPilotId     = int.Parse(parameters[6]);
            _DegreeId       = int.Parse(parameters[7]);
            _LeaguePoint    = int.Parse(parameters[8]);
            _LeagueRank     = int.Parse(parameters[9]);
            _SkinId         = int.Parse(parameters[10]);
            _PartsIds[0]    = int.Parse(parameters[11]);
            _PartsIds[1]    = int.Parse(parameters[12]);
            _PartsIds[2]    = int.Parse(parameters[13]);
            _IsRaedy        = bool.Parse(parameters[14]);
            _GameuserId     = parameters[15];
            _BattleStrength = int.Parse(parameters[16]);
        }
    }

    /// <summary>
    /// Each member's integer value is the first field of every MatchingRoomSync message, so this
    /// order is part of the message format shared by all clients.
    /// </summary>
    private enum SyncDataType
    {
        PlayerInfo,     // 0
        RaedySync,      // 1
        StampSync,      // 2
        TimeoutSync,    // 3
        RoomIdSync,     // 4
        RoomTimeoutSync,// 5
        RoomSync,       // 6

        ResponseWindowId,   // 7
        RequestWindowId,    // 8
        MemberInfo,         // 9

        ReturnFriendRoom,  // 10
    }

    /// <summary>
    /// Window UI obtained in InitialzieMatchingRoom; IsPlayerIndex returns false while it is still
    /// null.
    /// </summary>
    [SerializeField]private MatchingRoom      _MatchingRoom;
    /// <summary>
    /// _RoomInfo is the room joined or being joined; _OldRoomInfo is set only during a room change
    /// and holds the team room to return to.
    /// </summary>
    [SerializeField]public  BattleRoomInfo    _RoomInfo;
    [SerializeField]private BattleRoomInfo    _OldRoomInfo;
    [SerializeField]private PlayerInfoData    _SelfData;   // self data しかなく 送信して すでに部屋にいる人が受信する
    /// <summary>
    /// Character data captured at the start of TransitionMatchingRoom; PlayerInfoData.SetSelfData
    /// and RequestGetRoomId read it.
    /// </summary>
    private                 TrnMonster        _UseTelmerioData;
    [SerializeField]private MatchingRoomSetting _MatchingRoomSetting;
    /// <summary>
    /// One byte per team id 1 to 4, indexed by team id minus one; bit n set means window n of that
    /// team is free, so 0xFF is an empty team and 0x00 a team with all eight windows taken.
    /// </summary>
    [SerializeField]private byte[]            _TeamWindowUseList  = new byte[]{ 0xFF, 0xFF, 0xFF, 0xFF };
    /// <summary>
    /// Shared buffer for outgoing messages; each sender clears it with Length = 0 before appending.
    /// </summary>
    private                 StringBuilder     _Builder            = new StringBuilder();
    /// <summary>
    /// Created when the team enters the shared room; its Elapsed is exposed as MatcingElapsed, and
    /// it is reused with a 3-second interval while returning to the team room.
    /// </summary>
    private                 IntervalController _MatchingTimeOutInterval;
    private                 IntervalController _NotEnemiesWaitTime;                  // 敵が一人もいないと検知できない為時間で対応

    private                 bool              _IsDissolution        = false;  // ルームが解散になっているか
    /// <summary>
    /// Set from outside; a user without this flag who joins and finds nobody else treats the room
    /// as dissolved.
    /// </summary>
    private                 bool              _IsRoomCreatedUser;             // 部屋を作ったユーザー
    /// <summary>
    /// True from the ready announcement or a RoomIdSync message until RequestMatcingRoom returns.
    /// While set, disconnect handling stops after clearing progress, and newly connected players
    /// are not sent self data.
    /// </summary>
    private                 bool              _IsChengingMatchingRoom;        // ルーム変更
    private                 bool              _IsPlayerDisconnectMatchingRoom;///プレイヤーが落ちた時の通信されたかどうかのフラグ
    /// <summary>
    /// Set by a ReturnFriendRoom message for this room; RequestMatcingRoom breaks out of its
    /// shared-room wait when it sees it, and clears it afterwards.
    /// </summary>
    private                 bool              _IsReturnFriendRoom;            // クモの子を散らす
    /// <summary>
    /// Dialog key carried between the room-change code and the ReturnFriendRoom message; empty
    /// means no dialog is due.
    /// </summary>
    public                  string            _MatchingDialogKeyword = string.Empty;

    /// <summary>
    /// While a room change is pending this returns _OldRoomInfo, so checks made through RoomInfo
    /// compare against the team room. Code that reads _RoomInfo directly sees the new room. The
    /// setter writes _RoomInfo only.
    /// </summary>
    public BattleRoomInfo RoomInfo
    {
        get
        {
            if (_OldRoomInfo != null) return _OldRoomInfo;
            return _RoomInfo;
        }
        set
        {
            _RoomInfo = value;
        }
    }

    /// <summary>
    /// Both return 0 until the setting is loaded or the matching timer exists.
    /// </summary>
    public float ShowStampTime       { get { return _MatchingRoomSetting == null ? 0.0f : _MatchingRoomSetting.showStampTime; } }
    public float MatcingElapsed      { get { return _MatchingTimeOutInterval == null ? 0.0f : _MatchingTimeOutInterval.Elapsed; } }
    public bool IsRoomCreatedUser    { set { _IsRoomCreatedUser = value;    }}

    /// <summary>
    /// True when the local user is the first own-team member met while walking Photon player slots
    /// 0 up to roomUserMaxCount. Slots without a player, without a window, whose game user id is
    /// not in the Photon list, or on another team are skipped, and the first match decides.
    /// Example: slot 0 an enemy and slot 1 a teammate who is not the local user gives false.
    /// </summary>
    public bool IsTeamFirstPlayer
    {
        get
        {
            for (int i = 0; i < _RoomInfo.roomUserMaxCount; ++i)
            {
                PhotonPlayer player = PhotonController.Instance.GetPlayer(i);
                if (player == null) continue;
                MatchingRoom.PlayerInfo info = _MatchingRoom.FindPlayerInfoAtNickName(player.name);
                if (info == null) continue;
                if (PhotonController.Instance.IndexOf(info.GameuserId) < 0) continue;
                if (info.TeamId != this.RoomInfo.teamId) continue;
                if (info.GameuserId == Account.Param.gameuser_id)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Counts own-team members that have a window and are still in the Photon player list, using
    /// the same filters as IsTeamFirstPlayer; RequestMatcingRoom waits for this count to fall to 1.
    /// </summary>
    public int TeamPlayerCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < _RoomInfo.roomUserMaxCount; ++i)
            {
                PhotonPlayer player = PhotonController.Instance.GetPlayer(i);
                if (player == null) continue;
                MatchingRoom.PlayerInfo info = _MatchingRoom.FindPlayerInfoAtNickName(player.name);
                if (info == null) continue;
                if (PhotonController.Instance.IndexOf(info.GameuserId) < 0) continue;
                if (info.TeamId != this.RoomInfo.teamId) continue;
                count++;
            }
            return count;
        }
    }

    /////////////////////////////
    /// マッチングルーム
    /////////////////////////////

    /// <summary>
    /// リクエスト用データ送信
    /// </summary>
    private void InternalCall_SendData(SyncDataType type, int uniqueId)
    {
        // Nothing is sent while this client is alone in the Photon room.
        if (PhotonController.MemberCount <= 1) return; // 2人以上なら送信

        // Every message starts type|uniqueId|; receivers read the type from parameters[1] and the
        // id from parameters[2], and the type-specific fields follow from parameters[3].
        _Builder.Length = 0;
        _Builder.Append((int)type).Append("|");
        _Builder.Append(uniqueId ).Append("|");

        switch (type)
        {
        case SyncDataType.PlayerInfo:
            _Builder.Append(_SelfData.CrateSyncData());
            break;

        // RaedySync carries the team of that window's member, this client's member-database slot
        // (PlayerId) and the ready flag; receivers store the flag under that slot.
        case SyncDataType.RaedySync:
            MatchingRoom.PlayerInfo info = _MatchingRoom.GetPlayerInfo(uniqueId);
            _Builder.Append(info.TeamId).Append("|");
            _Builder.Append(SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.PlayerId).Append("|");
            _Builder.Append(_SelfData.IsRaedy);
            break;

        // Sends the own team id so every client, host included, can allocate the same lowest free
        // window for the requester.
        case SyncDataType.RequestWindowId:
            _Builder.Append(_RoomInfo.teamId);
            break;

        // Reads _RoomInfo directly, so after RequestMatcingRoom has switched it this carries the
        // new room id and team.
        case SyncDataType.RoomIdSync:
            _Builder.Append(_RoomInfo.roomId).Append("|");
            _Builder.Append(_RoomInfo.teamId);
            break;

        // Reads through RoomInfo, so during a change this sends the team room's id and the own
        // team's bitmask; receivers accept it only if the id matches their own RoomInfo.roomId.
        case SyncDataType.ReturnFriendRoom:
            _Builder.Append(this.RoomInfo.roomId).Append("|");
            _Builder.Append(_MatchingDialogKeyword).Append("|");
            _Builder.Append(_TeamWindowUseList[this.RoomInfo.teamId - 1]);
            break;

        // MemberInfo gets only its type and id here; InternalCall_PlayerConnected builds the full
        // message itself.
        case SyncDataType.MemberInfo: // memberinfo は内部でデータ送信
        default:
            break;
        }
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.MatchingRoomSync, _Builder.ToString());
    }

    /// <summary>
    /// Host's reply to RequestWindowId: uniqueId carries the requester's PlayerID, so only that
    /// client applies windowId.
    /// </summary>
    private void InternalCall_SendWindowId(int uniqueId, int windowId)
    {
        if( PhotonController.MemberCount <= 1) return; // 2人以上なら送信

        _Builder.Length = 0;
        _Builder.Append((int)SyncDataType.ResponseWindowId).Append("|");
        _Builder.Append(uniqueId).Append("|");
        _Builder.Append(windowId);
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.MatchingRoomSync, _Builder.ToString());
    }

    private void InternalCall_SendStampData(string mstId)
    {
        // Message is type|window|key|stamp id, where key is the battle team after MatchingFinish
        // and the room id before it; unlike InternalCall_SendData this sends even when alone.
        _Builder.Length = 0;
        _Builder.Append((int)SyncDataType.StampSync).Append("|");
        _Builder.Append(_SelfData.Index).Append("|");
        if (BattleProcessController.CheckProcess(BattleProcessStep.MatchingFinish))
        {
            _Builder.Append(SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SelfData.team).Append("|");
        }
        else
        {
            _Builder.Append(this.RoomInfo.roomId).Append("|");
        }
        _Builder.Append(mstId);
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.MatchingRoomSync, _Builder.ToString());
    }

    /// <summary>
    /// 受信関数
    /// </summary>
    /// <param name="parameters">送信データ</param>
    private void InternalCall_ReceiveData(string[] parameters)
    {
        // Any exception from a short or malformed message, such as a failed int.Parse or an index
        // past the end, is caught below and logged, so later messages are still handled.
        try
        {
            // parameters[0] is not read here; the type and sender index sit at [1] and [2].
            SyncDataType type = (SyncDataType)int.Parse(parameters[1]);
            int uniqueId      = int.Parse(parameters[2]);
            bool isAddedProgress = true;

            switch (type)
            {
            case SyncDataType.PlayerInfo:
                {
                    PlayerInfoData playerInfo = new PlayerInfoData();
                    playerInfo.SetReceiveData(parameters);
                    // Data for another team is dropped; during a room change RoomInfo is the team
                    // room, so only teammates from it are accepted.
                    if (playerInfo.TeamId != this.RoomInfo.teamId)
                    {
                        break;
                    }
                    // Team id must be 1 to 4, and the index must be 0 to 7 and exist in the room
                    // UI, before it is used as a bit position and array index.
                    if (!IsTeamId(playerInfo.TeamId) || !IsWindowIndex(playerInfo.Index) || !IsPlayerIndex(playerInfo.Index))
                    {
                        break;
                    }
                    // Marks the sender's window used in this client's copy of the team bitmask,
                    // then shows the data in that window.
                    _TeamWindowUseList[playerInfo.TeamId - 1] = SetUseWindowId(_TeamWindowUseList[playerInfo.TeamId-1], playerInfo.Index);
                    _MatchingRoom.SetPlayerInfo(playerInfo, playerInfo.Index, isAddedProgress);
                }
                break;

            case SyncDataType.RaedySync:
                {
                    // RaedySync fields: [3] team of the sender's window, [4] sender's
                    // member-database slot, [5] True or False.
                    int teamId = int.Parse(parameters[3]);
                    int progressIndex = int.Parse(parameters[4]);
                    bool state = bool.Parse(parameters[5]);
                    if (teamId != this.RoomInfo.teamId || !IsPlayerIndex(uniqueId))
                    {
                        break;
                    }
                    InternalCall_BattleRaedy(uniqueId, progressIndex, state);
                }
                break;

            case SyncDataType.StampSync:
                {
                    // After MatchingFinish, windows 0 to 3 hold the own team and 4 to 7 the enemy
                    // (see TeamSort), so a stamp from the other team is shifted by four: sender
                    // window 1 shows in window 5. Before that, stamps from another room are
                    // dropped.
                    if (BattleProcessController.CheckProcess(BattleProcessStep.MatchingFinish))
                    {
                        int sendTeamId = int.Parse(parameters[3]);
                        if (sendTeamId != SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SelfData.team)
                        {
                            uniqueId += 4;
                        }
                    }
                    else if (parameters[3] != this.RoomInfo.roomId)
                    {
                        break;
                    }
                    if (!IsPlayerIndex(uniqueId))
                    {
                        break;
                    }
                    InternalCall_ShowStamp(uniqueId, parameters[4]);
                }
                break;

            case SyncDataType.TimeoutSync:
                {
                    // A timeout from another team cancels this team's wait only when every
                    // own-team member is ready; a timeout from the own team ends matching, with
                    // revice true so it is not sent again.
                    int teamId = int.Parse(parameters[3]);
                    if (teamId != this.RoomInfo.teamId)
                    {
                        if (CheckProgressTeamClear(BattleMemberDatabase.MemberProgress.MatchingRoomRaedy))
                        {
                            StartCoroutine(OnRoomMemberTimeOut(true));
                        }
                        break;
                    }
                    StartCoroutine(OnMatchingTimeOut("PhotonController.MatchingTimeOut", true));
                }
                break;

            case SyncDataType.RoomTimeoutSync:
                {
                    int teamId = int.Parse(parameters[3]);
                    if (teamId == this.RoomInfo.teamId) // 間違ったチームに送信された場合を想定
                    {
                        // revice true shows the dialog without sending RoomTimeoutSync again.
                        StartCoroutine(OnRoomMemberTimeOut(true));
                    }
                }
                break;

            case SyncDataType.RequestWindowId:
                {
                    // Every client runs this allocation, so each copy of the bitmask marks the
                    // same window, and only the host replies. Example: team bitmask 0xFC (windows
                    // 0 and 1 used) gives window 2 and becomes 0xF8.
                    int teamId = int.Parse(parameters[3]);
                    int windowIndex = 0;
                    if (!IsTeamId(teamId))
                    {
                        break;
                    }

                    byte       windowList = _TeamWindowUseList[teamId - 1];
                    windowIndex = GetFreeWindowId(windowList);
                    _TeamWindowUseList[teamId - 1] = SetUseWindowId(windowList, windowIndex);
                    // 必要なデータは送っているので後はホストが送ればいいだけ
                    if (PhotonController.IsHost) InternalCall_SendWindowId(uniqueId, windowIndex);
                }
                break;

            case SyncDataType.ResponseWindowId:
                {
                    // Only the requester handles the reply. It creates fresh self data holding
                    // just the window index, which ends the wait in CreateSelfData, and marks that
                    // window used in its own team bitmask.
                    if (uniqueId != PhotonController.PlayerID) return;
                    int windowIndex         = int.Parse(parameters[3]);
                    if (!IsWindowIndex(windowIndex)) return;
                    _SelfData               = new PlayerInfoData();
                    _SelfData.Index         = windowIndex;
                    _TeamWindowUseList[_RoomInfo.teamId - 1] = SetUseWindowId(_TeamWindowUseList[_RoomInfo.teamId - 1], windowIndex);
                }
                break;

            case SyncDataType.MemberInfo: // チームがすでに揃っている場合
                {
                    // Host snapshot sent on connect: [3] team id, [4] to [7] the four team
                    // bitmasks, which overwrite this client's copy.
                    int teamId = int.Parse(parameters[3]);
                    for (int windowIndex = 0; windowIndex < 4; ++windowIndex)
                    {
                        _TeamWindowUseList[windowIndex] = byte.Parse(parameters[4 + windowIndex]);
                    }
                }
                    break;

            case SyncDataType.RoomIdSync:
                {
                    // Sent by the host starting a room change. The current room is copied into
                    // _OldRoomInfo, which makes RoomInfo return it and ends the wait loop in
                    // RequestMatcingRoom; _RoomInfo then takes the new room id and team.
                    string roomId   = parameters[3];
                    int teamId      = int.Parse(parameters[4]);
                    _OldRoomInfo    = new BattleRoomInfo(_RoomInfo);
                    _RoomInfo.roomId= roomId;
                    _RoomInfo.teamId= teamId;
                    _IsChengingMatchingRoom = true;
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.ReceiveRoomId);
                }
                break;

            case SyncDataType.ReturnFriendRoom:
                {
                    // The keyword is stored before the room check, so a message for another room
                    // still changes the dialog key; only a matching room sets the team bitmask and
                    // the return flag.
                    string roomId = parameters[3];
                    _MatchingDialogKeyword = parameters[4];
                    if (this.RoomInfo.roomId != roomId) break;
                    byte windowList = byte.Parse(parameters[5]);
                    _TeamWindowUseList[this.RoomInfo.teamId - 1] = windowList;
                    _IsReturnFriendRoom = true;
                }
                break;
            }
        }
        catch (Exception e)
        {
            PhotonController.PhotonLog(PhotonController.PhotonLogLevel.Exception, e);
        }
    }

    /// <summary>
    /// プレイヤーが切れた時の処理
    /// </summary>
    /// <param name="player"></param>
    private void InternalCall_PlayerDisconnect(PhotonPlayer player)
    {
        // After the battle has finished, the handler removes itself and does nothing more.
        if (BattleProcessController.CheckProcess(BattleProcessStep.BattleFinish))
        {
            PhotonController.Instance.OnPlayerDisconnect -= InternalCall_PlayerDisconnect;
            return;
        }

        // Clears the departed player's progress slot locally, without sending it.
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgressNotSync(BattleMemberDatabase.MemberProgress.None, PhotonController.Instance.IndexOf(player));
        // 人数が減った時のタイミングではただIndexだけ減らせば良い
        if (_IsChengingMatchingRoom) return;                      // ルーム移動処理中ならreturnは死んでも戻そう

        MatchingRoom.PlayerInfo info = _MatchingRoom.FindPlayerInfoAtNickName(player.name);
        if (info == null)
        {
            Debug.LogError("Not Find PlayerInfo:{0} Name:{1}", player.ID, player.name);
            return;
        }

        // Frees the departed member's window bit and releases its window; the member is found by
        // matching the Photon player name against the windows.
        _TeamWindowUseList[info.TeamId - 1] = SetFreeWindowId(_TeamWindowUseList[info.TeamId - 1], info.UniqueId);
        info.Dispose();

        // If a teammate left while the ready announcement was showing, the announcement is
        // cancelled and the buttons and password are re-enabled, so the team waits again.
        if (info.TeamId == _RoomInfo.teamId)
        {
            info.HidePlayerDetails();

            if (BattleProcessController.CheckProcess(BattleProcessStep.MatchingStarted) && _MatchingRoom.Announce.IsShow)
            {
                _MatchingRoom.Announce.HideAnnounce();
                _MatchingRoom.Stage.EnableButton();
                _MatchingRoom.Stage.EnablePassword();
            }
        }
        else
        {
            // 例えば４人部屋で人数が０人にならないと部屋から出れないとしたらこことかいる。
            bool flag = false;
            // 検知ズレ対策 自身のチームも見る
            if (BattleProcessController.CheckProcess(BattleProcessStep.MatchingStarted) && _MatchingRoom.Announce.IsShow)
            {
                // Scans every team except the own one; if every other bitmask is 0xFF, no one is
                // left on another side and OnRoomMemberTimeOut(false) is started, which only the
                // host carries through.
                for (int i = 0; i < _TeamWindowUseList.Length; ++i)
                {
                    if (i == _RoomInfo.teamId - 1) continue;
                    if (_TeamWindowUseList[i] != 0xFF) flag = true;
                }
                // 他がいなければ部屋を戻る
                if (!flag)
                {
                    StartCoroutine(OnRoomMemberTimeOut(false));
                }
            }
        }
    }

    /// <summary>
    /// プレイヤーが接続された時の処理
    /// </summary>
    /// <param name="player"></param>
    private void InternalCall_PlayerConnected(PhotonPlayer player)
    {
        if (_IsChengingMatchingRoom) return; // ルーム移動処理中はユーザーデータを送らない
        if (BattleProcessController.CheckFinishProcess(BattleProcessStep.MatchingStarted)) return;
        // Also skipped once BattleProcessController.CheckFinishProcess reports MatchingStarted, or
        // while self data does not exist yet.
        if(_SelfData == null) return;

        // Broadcasts own PlayerInfo so the newcomer can fill this client's window; existing
        // members receive and apply the same data again.
        InternalCall_SendData(SyncDataType.PlayerInfo, _SelfData.Index);

        // The host also sends type|window|team|b0|b1|b2|b3 with all four team bitmasks, giving the
        // newcomer the current window allocation.
        if (!PhotonController.IsHost) return;
        StringBuilder builder = new StringBuilder();
        builder.Append((int)SyncDataType.MemberInfo).Append("|");
        builder.Append(_SelfData.Index).Append("|");
        builder.Append(_RoomInfo.teamId);
        for(int i = 0; i < 4; ++i)
        {
            builder.Append("|");
            builder.Append(_TeamWindowUseList[i]);
        }
        PhotonController.Instance.SendSyncData(PhotonSyncDataType.MatchingRoomSync, builder.ToString());
    }

    /// <summary>
    /// Applies a ready change to the window UI and records MatchingRoomRaedy or None in
    /// member-database slot progressIndex without sending it; SetReady and the RaedySync receiver
    /// both use it.
    /// </summary>
    private void InternalCall_BattleRaedy(int index, int progressIndex, bool value)
    {
        MatchingRoom.PlayerInfo playerInfo = _MatchingRoom.GetPlayerInfo(index);
        playerInfo.Ready(value);
        if (value)
        {
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgressNotSync(BattleMemberDatabase.MemberProgress.MatchingRoomRaedy, progressIndex);
        }
        else
        {
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgressNotSync(BattleMemberDatabase.MemberProgress.None, progressIndex);
        }
    }

    private void InternalCall_ShowStamp(int index, string mstId)
    {
        // Shows the stamp on the given window; callers check the index with IsPlayerIndex or use
        // the self window.
        MatchingRoom.PlayerInfo playerInfo = _MatchingRoom.GetPlayerInfo(index);
        playerInfo.ShowStamp(mstId);
    }

    /// <summary>
    /// Fetches room data from the server using the current character and profile, and records the
    /// inventory id in the profile. A load error or a null room sets the Dispose step.
    /// </summary>
    private IEnumerator RequestGetRoomId()
    {
        // Json系で取得
        LoadJsons_GetRoomId loadJson = gameObject.ReAddingComponent<LoadJsons_GetRoomId>();
        loadJson.UserInventoryId     = _UseTelmerioData.userInventoryId;
        loadJson.LargeInventoryId    = ParameterUserProfile.OwnerProfile.useLargeInventoryId;
        loadJson.SubPartsNum         = ParameterUserProfile.OwnerProfile.useSubPilotId;
        loadJson.Rule_Id             = SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId;
        ParameterUserProfile.OwnerProfile.useInventoryId = _UseTelmerioData.userInventoryId;
        while (!loadJson.isLoaded())
        {
            yield return 0;
        }
        if (loadJson.IsError)
        {
            SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcess(BattleProcessStep.Dispose);
            yield break;
        }
        _RoomInfo = loadJson.RoomInfo;
        if(_RoomInfo == null)
        {
            SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcess(BattleProcessStep.Dispose);
            yield break;
        }
    }

    /// <summary>
    /// Connects from a clean state: any existing connection is closed and awaited first. The
    /// controller is then sized for roomUserMaxCount, RTT measurement uses the setting's limit, and
    /// the callbacks are wired. _RoomInfo and _MatchingRoomSetting must already be loaded.
    /// </summary>
    private IEnumerator InitialziePhoton()
    {
        // すでに接続済なら切断処理を行う
        if (!PhotonController.IsDisconnected)
        {
            PhotonController.Instance.DisconnectServer();
            while (!PhotonController.IsDisconnected)
            {
                yield return 0;
            }
        }
        
        while (PhotonController.Instance == null)
        {
            yield return 0;
        }
        // 初期化
        PhotonController.Instance.Initialize(_RoomInfo.roomUserMaxCount);
        PhotonController.Instance.MeasurementRtt = true;
        PhotonController.Instance.RTTLimit = _MatchingRoomSetting.RTT;
        // Only a delay flag of true turns into a battle error.
        PhotonController.Instance.OnNetworkDelay = (flag) =>
        {
            if (flag) SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByNetworkDelay();
        };
        PhotonController.Instance.OnConnectFail = SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByDisconnection;
        // コールバック登録
        PhotonController.Instance.OnPlayerDisconnect   += InternalCall_PlayerDisconnect;
        PhotonController.Instance.OnPlayerConnected    += InternalCall_PlayerConnected;
        
        PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.MatchingRoomSync, InternalCall_ReceiveData);
        // マスターサーバーに接続されるのを待つ
        IntervalController connectingPhotonTimeout = new IntervalController(15.0f);
        while (PhotonController.ConnectState != PhotonController.PhotonConnectState.ConnectedToServer)
        {
            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
            {
                SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
                yield break;
            }
            if (connectingPhotonTimeout.UpdateTime(true))
            {
                OnConnectingTimeOut();
                yield break;
            }
            yield return 0;
        }

        // マスターサーバーに接続後に行う処理
        SingletonByMonoBehaviour<BattleProcessController>.Instance.InitializeReceiveData();
    }

    private IEnumerator JoinRoom()
    {
        SingletonByMonoBehaviour<BattleProcessController>.Instance.InitializeReceiveData();
        // The Photon room is created for teamUserMaxCount players while the member database is
        // sized for roomUserMaxCount, the whole battle room.
        PhotonController.Instance.CreateRoom(_RoomInfo.roomId, _RoomInfo.teamUserMaxCount);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.Initialize(_RoomInfo.roomUserMaxCount);
        // Waits up to 5 seconds for CanSync; a Photon error parks the process at Wait and ends
        // with the dissolution message.
        IntervalController connectingPhotonTimeout = new IntervalController(5.0f);
        // 接続、Ping測定が終わったらここに来る PhotonController.CanSyncでチェック
        while (!PhotonController.CanSync)
        {
            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
            {
                SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
                yield break;
            }
            if (PhotonController.Instance.IsError)
            {
                if (BattleProcessController.HasInstance()) SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.Wait);
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByTimeout("PhotonController.RoomDissolution");
                yield break;
            }
            if (connectingPhotonTimeout.UpdateTime(true))
            {
                OnConnectingTimeOut();
                yield break;
            }
            yield return 0;
        }
        // ここまで来れば正常に入室できている
    }

    private IEnumerator InitialzieMatchingRoom()
    {
        // Fetches the window UI from the location, sizes it for the team, sets password and stamp
        // settings, and waits for the model placement data.
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.ClearScreenMask();
        _MatchingRoom = LocationEntityBase<MatchingRoomLocation>.getInstance().GetComponentInChildren<MatchingRoom>();
        _MatchingRoom.SetPlayerOfNumber(_RoomInfo.teamUserMaxCount);
        _MatchingRoom.Stage.SetPassword(_RoomInfo.password);
        _MatchingRoom.Stamp.Initialize(_MatchingRoomSetting);
        LocationEntityBase<MatchingRoomLocation>.getInstance().ReAddingComponent<LoadJsons_ModelPlacement>();
        while (ILoadJsonUserDefault<ModelPlacement>.GetInstance() == null ||
               !ILoadJsonUserDefault<ModelPlacement>.GetInstance().isLoaded())
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Moves the ready team into a shared room, and back out if matching fails. The first phase
    /// waits for _OldRoomInfo: the host fetches a room, switches and broadcasts RoomIdSync, while
    /// the others wait for that message. Then everyone joins the shared room and waits for all
    /// users. On interruption the team returns to the team room and a dialog is shown.
    /// </summary>
    private IEnumerator RequestMatcingRoom()
    {
        DialogController.setActive(false, null);
        IntervalController stopMatchingTime = new IntervalController(5.0f);
        while (_OldRoomInfo == null)
        {
            yield return 0;
            // The host keeps the team room in _OldRoomInfo and moves _RoomInfo to the fetched room
            // with the fetched team id plus 10, then broadcasts it and waits until nothing is left
            // unsent, so the message goes out before the room is left.
            if (PhotonController.IsHost && _OldRoomInfo == null)
            {
                LoadJsons_MatchingFriendRoom loadJson = gameObject.ReAddingComponent<LoadJsons_MatchingFriendRoom>();
                while (!loadJson.isLoaded()) yield return 0;

                _OldRoomInfo = new BattleRoomInfo(_RoomInfo);
                _RoomInfo.roomId        = loadJson.RoomId;
                _RoomInfo.teamId        = loadJson.TeamId + 10;
                InternalCall_SendData(SyncDataType.RoomIdSync, _SelfData.Index);
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.ReceiveRoomId);

                // データが送られたことを確認したらRoomを変更する
                while (PhotonController.IsUnsent)
                {
                    yield return 0;
                }
            }
            else
            {
                // Non-hosts abort when the 5-second timer has run out and the host has not reached
                // ReceiveRoomId, or at once if the host is no longer MatchingRoomRaedy. The abort
                // shows MatchingBreak, un-readies this user and restores the team room.
                int hostIndex = PhotonController.HostPlayerIndex;
                if (hostIndex < 0) continue;

                bool interruption = stopMatchingTime.UpdateTime(false) && !SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.ReceiveRoomId, hostIndex);
                if (interruption || !SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.MatchingRoomRaedy, hostIndex))
                {
                    _MatchingDialogKeyword = "PhotonController.MatchingBreak";
                    ShowDialog(_MatchingDialogKeyword,
                        () =>
                        {
                            DialogController.setActive(false, null); // ダイアログを閉じて
                            _MatchingRoom.Announce.HideAnnounce(); // アナウンスを非表示にしてvoidTeamSortにいく
                            _MatchingRoom.Stage.EnableButton();
                            _MatchingRoom.Stage.EnablePassword();
                            _MatchingRoom.Stage.ResetRaedyButton();
                            SetReady(false);
                        });
                    _IsChengingMatchingRoom = false;
                    _IsReturnFriendRoom     = false;
                    _MatchingDialogKeyword  = string.Empty;
                    if (_OldRoomInfo != null)
                    {
                        _RoomInfo    = _OldRoomInfo;
                        _OldRoomInfo = null;
                    }
                    yield break;
                }
                yield return 0;
            }
        }

        // 今の部屋から退出
        PhotonController.Instance.LeaveRoom();
        IntervalController connectionTimeOut = new IntervalController(5.0f);
        while (PhotonController.ConnectState != PhotonController.PhotonConnectState.ConnectedToServer)
        {
            if (connectionTimeOut.UpdateTime(true))
            {
                if (BattleProcessController.HasInstance()) SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.Wait);
                PhotonController.Instance.DisconnectServer();
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByTimeout("PhotonController.ConnectionError");
                yield break;
            }
            yield return 0;
        }
        PhotonController.Instance.CreateOrJoinRoom(_RoomInfo.roomId, _RoomInfo.roomUserMaxCount);
        _MatchingTimeOutInterval = new IntervalController(_MatchingRoomSetting.matchingTimeout);
        connectionTimeOut.UpdateReset();
        // The 10-second timer only sets how soon the team's first player may start checking for
        // missing teammates.
        IntervalController judgmentOfDisConnectionTime = new IntervalController(10.0f);
        judgmentOfDisConnectionTime.UpdateReset();
        bool interrupted = false;
        // 相手のデータ取得までループ
        while (!PhotonController.IsSyncAllUser)
        {
            yield return 0;
            // The 5-second connection timeout counts only while not Joined.
            if (PhotonController.ConnectState != PhotonController.PhotonConnectState.Joined &&
                connectionTimeOut.UpdateTime(true))
            {
                if (BattleProcessController.HasInstance()) SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.Wait);
                PhotonController.Instance.DisconnectServer();
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByTimeout("PhotonController.ConnectionError");
                yield break;
            }

            if (_IsReturnFriendRoom) // ちりじり処理
            {
                if (_MatchingDialogKeyword.IsNullOrEmpty()) _MatchingDialogKeyword = "PhotonController.OnRoomMemberTimeOut";
                interrupted = true;
                break;
            }

            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
            {
                SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
                yield break;
            }
            if (PhotonController.Instance.IsError)
            {
                if (BattleProcessController.HasInstance()) SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.Wait);
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByTimeout("PhotonController.ConnectionError");
                yield break;
            }
            // Request出来たら同様に全員に送る
            // 送信後は送信データを修正した場合以外は送らなくていいデータ

            // 部屋の中で変更があったときに送り合う部分
            if (!IsTeamFirstPlayer) continue;

            if (judgmentOfDisConnectionTime.UpdateTime(false) && CheckPlayerDisconnect(true))
            {
                _MatchingDialogKeyword = "PhotonController.MatchingUserTimeout";
                interrupted = true;
                break;
            }

            if (_MatchingTimeOutInterval.UpdateTime(true))
            {
                _MatchingDialogKeyword = "PhotonController.OnRoomMemberTimeOut";
                interrupted = true;
                break;
            }
        }

        if (!interrupted)
        {
            // Success: everyone is synced, so progress is set to MatchingFinish, RTT measurement
            // stops and the process advances.
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.MatchingFinish);
            PhotonController.Instance.MeasurementRtt = false;
            SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
            yield break;
        }

        // チームで部屋移動をした時に UpdateResetしてもMatchingTimeOutが発動するのを防ぐ
        _MatchingTimeOutInterval.UpdateReset();

        // 友達用のマッチングルーム
        if (IsTeamFirstPlayer && !_IsReturnFriendRoom)
        {
            InternalCall_SendData(SyncDataType.ReturnFriendRoom, _SelfData.Index);
            while(TeamPlayerCount != 1)
            {
                yield return 0;
            }
        }

        // Restores the team room and rejoins it with teamUserMaxCount, waiting to be back on the
        // server in between; skipped if no change had started.
        if (_OldRoomInfo != null)
        {
            // 古い情報に戻す
            _RoomInfo    = _OldRoomInfo;
            _OldRoomInfo = null;
            PhotonController.Instance.LeaveRoom();
            while (PhotonController.ConnectState != PhotonController.PhotonConnectState.ConnectedToServer)
            {
                yield return 0;
            }
            PhotonController.Instance.CreateOrJoinRoom(_RoomInfo.roomId, _RoomInfo.teamUserMaxCount);
        }

        // 自分でDequeueすると同期ずれるので一定の時間、PhotonController側で処理する
        _MatchingTimeOutInterval.Interval = 3.0f;
        _MatchingTimeOutInterval.UpdateReset();
        // Waits up to 3 seconds for CanSync; on expiry the timeout keyword is set so a dialog
        // still appears.
        while (!PhotonController.CanSync)
        {
            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
            {
                SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
                yield break;
            }
            if (PhotonController.Instance.IsError)
            {
                if (BattleProcessController.HasInstance()) SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.Wait);
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByTimeout("PhotonController.ConnectionError");
                yield break;
            }

            // クモの子を散らすのでループを回す
            if (_MatchingTimeOutInterval.UpdateTime(true))
            {
                _MatchingDialogKeyword = "PhotonController.OnRoomMemberTimeOut";
                break;
            }
            yield return 0;
        }
        // Whatever the outcome, self is un-ready, its data is resent to the room, its
        // member-database slot is re-read and all progress is reset.
        _SelfData.IsRaedy = false;
        InternalCall_SendData(SyncDataType.PlayerInfo, _SelfData.Index); // データを再送
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.PlayerId = PhotonController.Instance.IndexOf(_SelfData.GameuserId);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.ResetAll();
        _IsReturnFriendRoom = false;

        if (!_MatchingDialogKeyword.IsNullOrEmpty())
        {
            // 部屋移動が出来ない場合
            ShowDialog(_MatchingDialogKeyword,
                () =>
                {
                    DialogController.setActive(false, null); // ダイアログを閉じて
                    _MatchingRoom.Announce.HideAnnounce(); // アナウンスを非表示にしてvoidTeamSortにいく
                    _MatchingRoom.Stage.EnableButton();
                    _MatchingRoom.Stage.EnablePassword();
                    _MatchingRoom.Stage.ResetRaedyButton();
                });
            _MatchingDialogKeyword = string.Empty;

            yield return 0;
            // One frame after the dialog opens, every window is shown as not ready.
            for (int i = 0; i < _MatchingRoom.GetPlayerInfos().Length; ++i)
            {
                _MatchingRoom.GetPlayerInfo(i).Ready(false);
            }
        }
    }

    // ちりじり処理、マッチング時間切れで呼ばれる
    private bool CheckPlayerDisconnect(bool windowCheck = false)
    {
        // Checks windows 0 up to teamUserMaxCount for own-team members that have a window but
        // whose game user id is missing from the Photon list. With windowCheck true it reports the
        // first one without changing anything. Otherwise it frees each one's window bit, releases
        // and hides it, and reports whether any were found.
        bool disconnect = false;
        for (int i = 0; i < _RoomInfo.teamUserMaxCount; i++)
        {
            MatchingRoom.PlayerInfo info = _MatchingRoom.GetPlayerInfo(i);
            if (info.UniqueId == -1) continue;
            if (this.RoomInfo.teamId != info.TeamId) continue;
            if (PhotonController.Instance.IndexOf(info.GameuserId) != -1) continue;

            if (windowCheck) return true;
            _TeamWindowUseList[info.TeamId - 1]     = SetFreeWindowId(_TeamWindowUseList[info.TeamId - 1], i);
            info.Dispose();
            info.HidePlayerDetails();
            disconnect                              = true;
        }
        return disconnect;
    }

    // 古い部屋にいかないユーザーのウィンドウ情報を更新
    private void FreeWindowDispose(byte windowList)
    {
        // Releases and hides every window whose bit is set in windowList, up to teamUserMaxCount;
        // e.g. 0x05 with a team of four releases windows 0 and 2.
        for (int i = 0; i < _RoomInfo.teamUserMaxCount; i++)
        {
            if ((windowList & (1 << i)) == 0) continue;
            MatchingRoom.PlayerInfo info = _MatchingRoom.GetPlayerInfo(i);
            info.Dispose();
            info.HidePlayerDetails();
        }
    }

    /// <summary>ダイアログを表示する</summary>
    private void ShowDialog(string key, System.Action submit)
    {
        // The message for key is split on commas; the whole array goes to the dialog and element 2
        // labels the single left button, so the text needs at least three parts.
        string[] text = Messages.get(LocationEntityBase<MatchingRoomLocation>.getInstance().transform, key).Split(',');
        Dictionary<DialogController.selector, DialogController.Customize> setting = new Dictionary<DialogController.selector, DialogController.Customize>
        {
            // 選択肢ボタン
            {
                DialogController.selector.left,
                new DialogController.Customize
                {
                    text    = text[2], // 戻る
                    action  = submit, // メッセージ
                }
            },
        };
        DialogController.setActive(text, setting);
    }



    /// <summary>
    /// 自身のデータ設置
    /// </summary>
    private void SetSelfData()
    {
        // Host path: marks the lowest free own-team window used, builds self data from the profile
        // at window 0, records this client's Photon index as PlayerId, shows it and broadcasts it.
        int selfWindow      = GetFreeWindowId(_TeamWindowUseList[_RoomInfo.teamId-1]);
        _TeamWindowUseList[_RoomInfo.teamId - 1] = SetUseWindowId(_TeamWindowUseList[_RoomInfo.teamId - 1], selfWindow);
        MatchingRoom.PlayerInfo playerInfo = _MatchingRoom.GetPlayerInfo(0);
        _SelfData           = new PlayerInfoData();
        _SelfData.SetSelfData(0);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.PlayerId = PhotonController.Instance.IndexOf(_SelfData.GameuserId);
        _MatchingRoom.SetPlayerInfo(_SelfData, _SelfData.Index, true);
        InternalCall_SendData(SyncDataType.PlayerInfo, _SelfData.Index);
    }

    /// <summary>
    /// 自身のデータ設置
    /// </summary>
    private IEnumerator CreateSelfData()
    {   // リクエスト送信して返ってくるまで待つ
        // Non-host path: asks the host for a window and waits for ResponseWindowId to give
        // _SelfData an index. If this client becomes host while waiting, it takes the host path
        // instead; if another client becomes host, the request is sent again.
        InternalCall_SendData(SyncDataType.RequestWindowId, PhotonController.PlayerID);

        // ホスト切り替わり対策 ホストユーザーがいないとウィンドウが溢れる
        Action<PhotonPlayer> onSwitchHost = (player) =>
        {
            if (PhotonController.IsHost) return;
            InternalCall_SendData(SyncDataType.RequestWindowId, PhotonController.PlayerID);
        };
        PhotonController.Instance.OnSwitchHost += onSwitchHost;

        while (_SelfData == null || _SelfData.Index == -1)
        {
            if (PhotonController.IsHost)
            {
                PhotonController.Instance.OnSwitchHost -= onSwitchHost;
                SetSelfData();
                yield break;
            }
            yield return 0;
        }
        PhotonController.Instance.OnSwitchHost -= onSwitchHost;

        // Index came from the response; this overload keeps it and fills the remaining fields.
        _SelfData.SetSelfData();
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.PlayerId = PhotonController.Instance.IndexOf(_SelfData.GameuserId);
        _MatchingRoom.SetPlayerInfo(_SelfData, _SelfData.Index, true);
        InternalCall_SendData(SyncDataType.PlayerInfo, _SelfData.Index);
    }

    private void SetSelfData(BattleMemberData data, int index)
    {
        // TeamSort uses these two to rebuild the self window and the other windows from battle
        // member records.
        _SelfData = new PlayerInfoData();
        _SelfData.SetData(index, data);
        _MatchingRoom.SetPlayerInfo(_SelfData, index, true);
    }

    private void SetPlayerData(BattleMemberData data, int index)
    {
        PlayerInfoData playerInfoData = new PlayerInfoData();
        playerInfoData.SetData(index, data);
        _MatchingRoom.SetPlayerInfo(playerInfoData, index, true);
    }

    /// <summary>
    /// True only when every own-team window with data has cleared the progress and their number
    /// equals teamUserMaxCount. Example: a team of 2 with only one ready member present counts 1
    /// and returns false. Members are looked up by game user id in the Photon list.
    /// </summary>
    private bool CheckProgressTeamClear(BattleMemberDatabase.MemberProgress progress)
    {
        int clearMemberCount = 0;
        for (int i = 0; i < _RoomInfo.roomUserMaxCount; i++)
        {
            MatchingRoom.PlayerInfo info = _MatchingRoom.GetPlayerInfo(i);
            if (info.UniqueId < 0) continue; // 未設定を除外

            if (info.TeamId != this.RoomInfo.teamId) continue; // 自チームでないと除外

            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressClear(progress, PhotonController.Instance.IndexOf(info.GameuserId))) return false;

            clearMemberCount++;
        }

        // すべて設定済が人数分に満たなければ全体同期で抜けだせない為error
        if (clearMemberCount != _RoomInfo.teamUserMaxCount) return false;

        return true;
    }

    /// <summary>
    /// Progress設定済かどうかを判定します
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    private bool CheckProgressTeamClearFormAcitiveUser(BattleMemberDatabase.MemberProgress progress)
    {
        // Like CheckProgressTeamClear but without the head count, so it returns true when no
        // own-team window has data.
        for (int i = 0; i < _RoomInfo.roomUserMaxCount; i++)
        {
            MatchingRoom.PlayerInfo info = _MatchingRoom.GetPlayerInfo(i);
            if (info.UniqueId < 0) continue; // 未設定を除外

            if (info.TeamId != this.RoomInfo.teamId) continue; // 自チームでないと除外

            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressClear(progress, PhotonController.Instance.IndexOf(info.GameuserId))) return false;
        }

        return true;
    }

    /// <summary>
    /// マッチング相手が見つからない場合の切断処理
    /// </summary>
    private IEnumerator OnMatchingTimeOut(string message, bool revice)
    {
        // With revice false, sends TimeoutSync (type, PlayerID, team id) and waits while others
        // are present and data is unsent. Either way it then ends matching with message.
        if (!revice)
        {
            PhotonController.Instance.SendSyncData(PhotonSyncDataType.MatchingRoomSync, "{0}|{1}|{2}".Replacement(new object[] { (int)SyncDataType.TimeoutSync, PhotonController.PlayerID, this.RoomInfo.teamId }));
            while(PhotonController.MemberCount >= 2 && PhotonController.IsUnsent)
            {
                yield return 0;
            }
        }
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByTimeout(message);
    }

    /// <summary>
    /// The originator (revice false) must be host and sends RoomTimeoutSync to its team. Both sides
    /// show the member-timeout dialog and wait for it to close; if this user was ready, the flag
    /// and progress are cleared and RaedySync is broadcast.
    /// </summary>
    private IEnumerator OnRoomMemberTimeOut(bool revice)
    {
        // 送信するのはホストユーザーのみ
        if (!PhotonController.IsHost && !revice) yield break;

        // Timeoutメッセージを送りつけて
        // チーム戦は全員がRaedyを解除、ワンオンワンはユーザーのみ
        string[] message = Messages.get(LocationEntityBase<MatchingRoomLocation>.getInstance().transform, "PhotonController.OnRoomMemberTimeOut").Split(',');
        Dictionary<DialogController.selector, DialogController.Customize> setting = new Dictionary<DialogController.selector, DialogController.Customize>
        {
            // 選択肢ボタン
            {
                DialogController.selector.left,
                new DialogController.Customize
                {
                    text    = message[2], // 戻る
                    action  = () => // メッセージ
                    {
                        // なんか synclistenerの中でdialog待たせるとダメな気がするので受信先でDialogの表示をします。
                        // Dialog の表示が行われた後にOnDestroyが行われ途中で通信されなくなる問題
                        DialogController.setActive(false, null); // ダイアログを閉じて
                        _MatchingRoom.Announce.HideAnnounce(); // アナウンスを非表示にしてvoidTeamSortにいく
                        _MatchingRoom.Stage.EnableButton();
                        _MatchingRoom.Stage.EnablePassword();
                        _MatchingRoom.Stage.ResetRaedyButton();
                    }
                }
            },
        };
        if (!revice) PhotonController.Instance.SendSyncData(PhotonSyncDataType.MatchingRoomSync, "{0}|{1}|{2}".Replacement(new object[] { (int)SyncDataType.RoomTimeoutSync, PhotonController.PlayerID, this.RoomInfo.teamId }));
        DialogController.setActive(message, setting);

        while (DialogController.IsActiveDialog)
        {
            yield return 0;
        }

        // 準備完了の時は準備解除する
        if (_SelfData.IsRaedy)
        {
            _SelfData.IsRaedy = false;
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.None);
            _MatchingRoom.GetPlayerInfo(_SelfData.Index).Ready(false);
            InternalCall_SendData(SyncDataType.RaedySync, _SelfData.Index);
        }
    }

    /// <summary>
    /// ホストが居ない時の切断処理を書く
    /// </summary>
    private void OnConnectingTimeOut()
    {
        // Used when connecting or joining times out: disconnects, parks the process at Wait and
        // shows a dialog whose button moves to DisconnectedPhoton.
        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }
        if (BattleProcessController.HasInstance()) SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        // ホストユーザーだけ接続待ちになっているのでダイアログを出してタイトルに戻る
        string[] message = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "PhotonController.ConnectingTimeOut").Split(',');
        Dictionary<DialogController.selector, DialogController.Customize> setting = new Dictionary<DialogController.selector, DialogController.Customize>
        {
            // 選択肢ボタン
            {
                DialogController.selector.left,
                new DialogController.Customize
                {
                    text    = message[2], // 戻る
                    action  = () => // メッセージ
                    {
                        DialogController.setActive(false, null); // ダイアログを閉じて
                        SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
                    }
                }
            },
        };
        DialogController.setActive(message, setting);
    }

    /// <summary>
    /// 使われていないウィンドウ番号を返す
    /// </summary>
    private int GetFreeWindowId(byte list)
    {
        // Returns the position of the lowest set (free) bit. The shifts copy that bit into every
        // higher position, the three mask steps count the set bits in the low byte, and 8 minus
        // that count is the position. Example: 0xFE keeps a low byte of 0xFE, seven bits, giving
        // 1; 0xFF gives 0; 0x00 gives 8, outside the 0 to 7 window range.
        int windowCount = list;
        windowCount |= windowCount << 1;
        windowCount |= windowCount << 2;
        windowCount |= windowCount << 4;

        windowCount = (byte)((windowCount & 0x55) + ((windowCount >> 1) & 0x55));
        windowCount = (byte)((windowCount & 0x33) + ((windowCount >> 2) & 0x33));
        windowCount = (byte)((windowCount & 0x0F) + ((windowCount >> 4) & 0x0F));
        return 8 - windowCount;
    }

    /// <summary>
    /// ウィンドウを使用状態にする
    /// </summary>
    private byte SetUseWindowId(byte list, int index)
    {
        // Clearing the bit marks the window used: index 3 on 0xFF gives 0xF7.
        list = (byte)(list & ~(1 << index));
        return list;
    }

    /// <summary>
    /// ウィンドウを開放にする
    /// </summary>
    private byte SetFreeWindowId(byte list, int index)
    {
        // Setting the bit marks the window free: index 3 on 0xF7 gives 0xFF.
        list = (byte)(list | (1 << index));
        return list;
    }

    private bool IsWindowIndex(int index)
    {
        // A team bitmask has eight bits, so windows are 0 to 7.
        return index >= 0 && index < 8;
    }

    private bool IsTeamId(int teamId)
    {
        // Team ids start at 1 because they index the bitmask list at teamId - 1.
        return teamId >= 1 && teamId <= _TeamWindowUseList.Length;
    }

    private bool IsPlayerIndex(int index)
    {
        // Also false until the window UI has been obtained.
        return _MatchingRoom != null && index >= 0 && index < _MatchingRoom.GetPlayerInfos().Length;
    }

    private bool IsEmptyRoom()
    {
        // True if any team's bitmask has all eight windows free.
        for (int i = 0; i < _TeamWindowUseList.Length; ++i)
        {
            if (_TeamWindowUseList[i] == 0xFF) return true;
        }
        return false;
    }

    /// <summary>
    /// マッチング設定を読み込むまでを行う
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadMatchingSetting()
    {
        // Starts loaders for settings and field info, waits for both, and keeps the first setting
        // entry; with no entries the default pair gives a null setting.
        LocationEntityBase<MatchingRoomLocation>.getInstance().ReAddingComponent<LoadJsons_MatchingRoomSetting>();
        LocationEntityBase<MatchingRoomLocation>.getInstance().ReAddingComponent<LoadJsons_FieldInfo>();
        while (!ILoadJsonUserDefault<MatchingRoomSetting>.GetInstance().isLoaded() ||
               !ILoadJsonUserDefault<MatchingStageInfo>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        // とりあえず一個しかないのでコレでいいよ
        _MatchingRoomSetting = ILoadJsonUserDefault<MatchingRoomSetting>.GetInstance().GetAll().FirstOrDefault().Value;
    }

    /////////////////////////////
    /// Public
    /////////////////////////////

    public IEnumerator TransitionMatchingRoom()
    {
        // Whole matching-room flow. The room must exist before Photon is sized, the setting must
        // be loaded before Photon reads its RTT limit, and the window UI is set up before the team
        // room is joined.
        _UseTelmerioData = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.TrnData;
        BackGroundFrame.next_state = new LLState_MatchingRoom();
        while (LocationEntityBase<MatchingRoomLocation>.getInstance() == null ||
               !LocationEntityBase<MatchingRoomLocation>.getInstance().isProgressFinish)
        {
            yield return 0;
        }

        // プレイヤーリストから飛んできた時はIDが保存されていない。
        if (_RoomInfo == null) yield return RequestGetRoomId();  // Jsonリクエスト送信
        yield return LoadMatchingSetting();               // MatchingRoomSetting取得
        yield return InitialziePhoton();       // 同期等の処理
        yield return InitialzieMatchingRoom();// ステージプレハブ等の準備
        yield return JoinRoom();              // 同期用のルームに参加

        // A user who did not create the room and finds no one else treats it as dissolved and ends
        // with the dissolution error.
        if (!_IsRoomCreatedUser && PhotonController.MemberCount <= 1) // ルーム作成者以外は 最初に人数が0だったら戻す
        {
            yield return OnMatchingTimeOut("PhotonController.RoomDissolution", false);
            yield break;
        }

        // The host places itself directly; others request a window first.
        if(PhotonController.IsHost)  SetSelfData();
        else                         yield return CreateSelfData();

        // マッチがたち相手が見つかったらシーン遷移
        while (!_MatchingRoom.IsPlayerWindowAnimeEnd())
        {
            yield return 0;
        }
        _MatchingRoom.Stage.EnableButton();
        
        while (true)
        {
            // マッチング前の切断処理
            if (!SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
            {
                SingletonByMonoBehaviour<BattleProcessController>.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
                yield break;
            }
            // Waits each frame until self and every own-team member are ready. If _OldRoomInfo was
            // already set by RoomIdSync, it goes on anyway, so a member who is not ready still
            // follows the team into the room change.
            if((!CheckProgressTeamClear(BattleMemberDatabase.MemberProgress.MatchingRoomRaedy) ||
                !_SelfData.IsRaedy) &&
               _OldRoomInfo == null)
            {
                yield return 0;
                continue;
            }
            // Once per round the announcement shows, self is forced ready and synced, input is
            // disabled and the room change runs. Afterwards self is un-ready, progress is cleared
            // and missing teammates are removed.
            if (!_MatchingRoom.Announce.IsShow)
            {
                _MatchingRoom.Announce.ShowAnnounce("Raedy");
                SetReady(true);
                yield return 0;
                _MatchingRoom.Stage.DisableButton();
                _MatchingRoom.Stage.DisablePassword();
                _IsChengingMatchingRoom = true;
                yield return RequestMatcingRoom();
                _SelfData.IsRaedy = false;
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.None);
                _IsChengingMatchingRoom = false;
                CheckPlayerDisconnect(false);
            }
            yield return 0;
        }
    }

    /// <summary>
    /// After the whole room has gathered: rebuilds every window from the member database, lets the
    /// host hand over to the lowest-ping client, and waits at least matchedWaitTime before the next
    /// process step.
    /// </summary>
    public IEnumerator TeamSort()  // 全員が入室したところからの処理
    {
        _MatchingRoom.HidePlayersDetails();
        _MatchingRoom.DisposePlayerAll();

        while (!_MatchingRoom.IsPlayerWindowAnimeEnd())
        {
            yield return 0;
        }

        // 設定
        _MatchingRoom.SetStageData(SingletonByMonoBehaviour<BattleConfig>.Instance.FieldId);
        int playerCount = 0;
        int enemyCount  = 0;
        int showIndex   = 0;
        bool changedHostUser = false;
        bool changedHost     = false;
        int ownTeam = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SelfData.team;
        // Own-team members fill windows 0, 1, ... in database order and the others 4, 5, ...; e.g.
        // teams A, B, A, B seen by an A member give windows 0, 4, 1, 5. Members no longer in the
        // Photon list are shown disconnected.
        for (int i = 0; i < _RoomInfo.roomUserMaxCount; ++i)
        {
            BattleMemberData memberData = SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.GetMemberData(i);
            if (ownTeam == memberData.team)
            {
                showIndex = playerCount;
                playerCount++;
            }
            else
            {
                showIndex = enemyCount + 4;
                enemyCount++;
            }

            if (memberData.gameuserId == Account.Param.gameuser_id)
            {
                SetSelfData(memberData, showIndex);
            }
            else
            {
                SetPlayerData(memberData, showIndex);
            }

            if(PhotonController.Instance.IndexOf(memberData.gameuserId) == -1)
            {
                _MatchingRoom.GetPlayerInfo(showIndex).ShowDisconnect();
            }
        }


        // ホスト切り替わり時
        Action<PhotonPlayer> callback = null;
        // Runs once on a host switch and removes itself. After MatchingFinish it records
        // SwitchedHost progress; if this client became host it sets changedHostUser, which skips
        // the ping-based selection.
        callback = _ =>
        {
            if (BattleProcessController.CheckProcess(BattleProcessStep.MatchingFinish))
            {
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.SwitchedHost);
            }

            if (PhotonController.IsHost) changedHostUser = true;
            PhotonController.Instance.OnSwitchHost -= callback;
        };
        PhotonController.Instance.OnSwitchHost += callback;

        while (!_MatchingRoom.IsPlayerWindowAnimeEnd())
        {
            yield return 0;
        }

        // アナウンス綺麗にする
        _MatchingRoom.Announce.ShowAnnounce("BattleStart");
        // Every member reports TeamSortFinish and waits for all of them, unless it is offline.
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.TeamSortFinish);
        while (PhotonController.IsOnline && !SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.TeamSortFinish))
        {
            yield return 0;
        }

        // Each client stays here until it is host; only the host goes on to choose the fastest
        // client.
        while (!PhotonController.IsHost)
        {
            yield return 0;
        }

        // アナウンスを見る時間
        float nowTime = Time.realtimeSinceStartup;

        // Waits until a ping is known for every member, keeping the lowest one seen in maxRtt and
        // that player's ID. Example: pings 40, 25, 60 select the second player.
        if (PhotonController.IsHost && !changedHostUser)
        {
            PhotonController.Instance.RequestPing();
            int maxRtt = int.MaxValue;
            int fastPlayer = PhotonController.PlayerID;

            while (true)
            {
                int i = 0;
                for (; i < PhotonController.MemberCount; i++)
                {
                    if(PhotonController.Instance.GetPing(i) == -1)
                    {
                        break;
                    }
                    if (maxRtt > PhotonController.Instance.GetPing(i))
                    {
                        maxRtt        = PhotonController.Instance.GetPing(i);
                        fastPlayer    = PhotonController.Instance.GetPlayer(i).ID;
                    }
                }
                if( i == PhotonController.MemberCount){ break; }
                yield return 0;
            }

            if (fastPlayer != PhotonController.PlayerID)
            {
                changedHost = true;
            }
            else
            {
                changedHost = false;
            }

            // Hands the host role to the fastest client and waits until every member reports
            // SwitchedHost.
            if (changedHost)
            {
                PhotonController.Instance.SetSwitchHost(fastPlayer);
                while (PhotonController.IsOnline && !SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.SwitchedHost))
                {
                    yield return 0;
                }
            }
        }

        // 一番遅いホーストスイッチして全員にRPCが到達する時間を調整
        Func<bool> isWait = () => PhotonController.IsOnline && ( Time.realtimeSinceStartup - nowTime < _MatchingRoomSetting.matchedWaitTime || ( changedHost && !SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.SwitchedHost) ) );
        while ( isWait() )
        {
            yield return 0;
        }

        SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
    }

    public IEnumerator RequestStartBattle()
    {
        // Clears any pending room change. Only the host then asks the server to start, sending the
        // room id and every Photon player name. It applies the first returned member list to the
        // battle config and member database and advances; a null or empty response returns without
        // advancing.
        _OldRoomInfo = null;

        // 戻りボタン対策 ここで collationもらった後に BattleProcessController.CurrentProcessStep == BattleProcessStep.MatchingStarted で判定する気がする
        // 同時だと戻り対策でダイアログがwaitになっていると進まないのでここで
        if (!PhotonController.IsHost) yield break;
        LoadJsons_StartBattle loadJsons = gameObject.ReAddingComponent<LoadJsons_StartBattle>();
        loadJsons.RoomId                = _RoomInfo.roomId;
        loadJsons.SetMemberIds(PhotonController.PlayerList.Select(p => p.name).ToArray());
        while (!loadJsons.isLoaded()) yield return 0;

        Dictionary<string, BattleMemberList> requestData = loadJsons.GetAll();
        if (requestData == null || requestData.Count == 0) yield break;

        var memberData = requestData.First();
        SingletonByMonoBehaviour<BattleConfig>.Instance.AdaptationResponse(memberData.Value);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.SetMemberDataList(memberData.Value.roomMemberList);
        SingletonByMonoBehaviour<BattleProcessController>.Instance.NextProcess();
    }

    public void SetReady()
    {
        // Toggles ready and syncs it; ignored while the announcement is showing.
        if (_SelfData == null || _MatchingRoom == null) return;
        if (_MatchingRoom.Announce.IsShow) return; // アナウンス表示中は押せない

        _SelfData.IsRaedy = !_SelfData.IsRaedy;
        InternalCall_BattleRaedy(_SelfData.Index, SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.PlayerId, _SelfData.IsRaedy);
        InternalCall_SendData(SyncDataType.RaedySync, _SelfData.Index);
    }

    public void SetReady(bool ready)
    {
        // Sets ready to a given value, updates the button and syncs it; unlike the toggle it also
        // works while the announcement is showing, which the room-change paths rely on.
        if (_SelfData == null || _MatchingRoom == null) return;

        _SelfData.IsRaedy = ready;
        _MatchingRoom.Stage.SetValueReadyButton(ready);
        InternalCall_BattleRaedy(_SelfData.Index, SingletonByMonoBehaviour<BattleSystemManager>.Instance.MemberDatabase.PlayerId, _SelfData.IsRaedy);
        InternalCall_SendData(SyncDataType.RaedySync, _SelfData.Index);
    }

    public void Leave()
    {
        // Disables the buttons and turns off online battle; the IsOnlineBattle checks in the
        // running coroutines then end with DisconnectedPhoton.
        if (_SelfData == null || _MatchingRoom == null) return;

        // 部屋から飛び出すときはボタン何も押さないようにしておいてね
        _MatchingRoom.Stage.DisableButton();
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
    }

    /// <summary>
    /// ロックオンマーカスタンプ送信
    /// </summary>
    /// <param name="stamp"></param>
    public void SelectedStampIcon(MstStamp stamp)
    {
        // Shows the stamp on the own window first, then sends it to the others.
        InternalCall_ShowStamp(_SelfData.Index, stamp.index);
        InternalCall_SendStampData(stamp.index);
    }

    /// <summary>
    /// ロックオンスタンプボタン押されたときの処理
    /// </summary>
    public void SelectedStampWindow()
    {
        // Toggles the stamp panel once the window UI exists.
        if (_MatchingRoom == null) return;
        _MatchingRoom.Stamp.ChangeActive();
    }

}
