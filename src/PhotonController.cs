/*
 * Manages one Photon session for a fixed number of player slots: connecting to the master server,
 * creating or joining a room, giving each player a network-spawned sync object in a slot, and
 * moving text messages between clients. Outgoing data is a '|'-joined string headed by an integer
 * type, queued on this client's own sync object. Incoming strings reach OnPhotonReceiveData, which
 * dispatches on that integer to handlers in _ReceiveDataCallback; key 0 is reserved for internal
 * control messages read by InternalCallback_ReceiveData. Slot state lives in _SyncObjectList,
 * which Initialize must build before any Photon callback touches it. If the room or connection is
 * lost during a battle, a retry path reconnects, rejoins the saved room and reclaims the old slot,
 * and the remaining clients replay the data they buffered for the absent player. It also samples
 * ping for host choice and delay notices, and watches how long the app stays paused.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;
using System.Diagnostics;

using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Singleton: Awake stores the instance in _Instance, and the static members read through it,
/// returning defaults such as false, 0, -1 or Uninitialized when no instance exists.
/// </summary>
public class PhotonController : Photon.MonoBehaviour
{
    /// <summary>
    /// Sub-kinds of internal messages, sent as integers in the second field of a key-0 message, so
    /// the order fixes the wire values: UnKnown 0, CreateSyncData 1, RTTSync 2, CanSynced 3,
    /// RetrySync 4, RetryRestart 5. UnKnown's value 0 is also the dictionary key under which
    /// Initialize registers the internal handler.
    /// </summary>
    public enum InternalSyncDataKind
    {
        UnKnown,
        CreateSyncData,
        RTTSync,
        CanSynced,
        RetrySync,				//リトライ時の全体フラグシンク
        RetryRestart,           //リトライ時のプレイヤー再配置
    }

    /// <summary>
    /// Bit flags tested against _PhotonLogLevel; Full sets every bit, so adding it enables all
    /// levels.
    /// </summary>
    public enum PhotonLogLevel : uint
    {
        Error       = 1 << 0,
        Information = 1 << 1,
        Warning     = 1 << 2,
        Exception   = 1 << 3,
        SendData    = 1 << 4,
        ReceiveData = 1 << 5,
        Full        = uint.MaxValue
    }

    /// <summary>
    /// Coarse state kept in _ConnectState. IsOnline treats only DisConnectedToServer, Uninitialized
    /// and Defectioned as offline. Retry marks a recovery in progress, and in that state
    /// OnDisconnectedFromPhoton reconnects instead of settling as disconnected.
    /// </summary>
    public enum PhotonConnectState
    {
        Uninitialized,
        ConnectingToServer,
        ConnectedToServer,

        Joining,
        Joined,

        Defectioning,
        Defectioned,

        DisconnectingToServer,
        DisConnectedToServer,

        SwitchingHost,
        Retry
    }

    /// <summary>
    /// Applied to both PhotonNetwork.sendRate and sendRateOnSerialize in Initialize.
    /// </summary>
    [SerializeField] const int SendRate 	= 30;
    /// <summary>
    /// Error code handed to BattleSystemManager each time a retry gives up.
    /// </summary>
    const int RetryFail = 10001;
    static PhotonController _Instance;
    /// <summary>
    /// One container per player slot, created by Initialize with playerNum entries. The slot index
    /// also serves as the player index passed to ObjectPlayer.GetPlayerCore and appears in the sync
    /// object's name.
    /// </summary>
    [SerializeField]
    List<SyncObjectContainer> _SyncObjectList;

    [SerializeField]
    PhotonConnectState _ConnectState;
    [SerializeField]
    string _RoomName;
    [SerializeField]
    string _PlayerName;
    /// <summary>
    /// Slot holding this client's own sync object. Every send goes through it, so the send methods
    /// return early while it is null.
    /// </summary>
    [SerializeField]
    SyncObjectContainer _SelfSyncObject;

    /// <summary>
    /// Cleared and reused by each call of the object[] overload of SendSyncData.
    /// </summary>
    StringBuilder _SendDataBuilder = new StringBuilder();

    /// <summary>
    /// Maps the leading integer of a received message to its handlers. Key 0 is added by Initialize
    /// for internal messages; other keys come from SetReceiveDataCallback.
    /// </summary>
    Dictionary<int, Action<string[]>> _ReceiveDataCallback	= new Dictionary<int, Action<string[]>>();
    Action<DisconnectCause> _OnConnectFail;
    Action<PhotonPlayer>	  _OnSwitchHost;
    Action<PhotonPlayer>	  _OnPlayerDisconnect;
    Action<PhotonPlayer> _OnPlayerConnect;
    Action 				     _OnLeftRoom;
    static Action			     _OnInitialize;
    Action<bool> _OnNetworkDelay;

    /// <summary>
    /// Set true only by DisconnectServer and set false by connect, create and join calls. While it
    /// is true, a lost room or connection counts as intended and starts no retry.
    /// </summary>
    bool _CanDisconnected = false;
    /// <summary>
    /// Set true by OnPhotonJoinRoomFailed and exposed through IsError.
    /// </summary>
    bool _IsError = false;

    /// <summary>
    /// True from the reconnect started in OnDisconnectedFromPhoton until OnJoinedRoom succeeds or
    /// RetryConnectCoroutine gives up. OnConnectedToMaster reads it to rejoin _RoomName.
    /// </summary>
    bool _RetryConnecting;
    /// <summary>
    /// Room-level recoveries left. OnJoinedRoom spends one per successful rejoin, and at 0 a loss
    /// ends in the Max retry error.
    /// </summary>
    int _MaxRetryCount = 3;
    /// <summary>
    /// Join attempts allowed within one recovery. OnPhotonJoinRoomFailed and RetryConnectCoroutine
    /// count it down, and OnJoinedRoom refills it from RetrySettingInfo after a successful retry.
    /// </summary>
    int _InMaxRetryCount = 5;
    /// <summary>
    /// Slot index of the last sync object this client created. A host rejoining after a retry
    /// recreates its object in the same slot.
    /// </summary>
    int _BackupSyncIndex;
    /// <summary>
    /// True after a background pause longer than PhotonNetwork.BackgroundTimeout. It blocks
    /// CanRetry and makes the next disconnect report the suspend error.
    /// </summary>
    bool _ReturnSuspend;
    /// <summary>
    /// Keeps a second RetryConnectCoroutine from starting, and is that coroutine's loop condition,
    /// which OnJoinedRoom clears to stop it.
    /// </summary>
    bool _RunRetryCoroutine;
    /// <summary>
    /// Becomes true when another member is seen in the room and false when only this client
    /// remains, so a player alone in the room never retries.
    /// </summary>
    bool _CanRetry = false;
    bool _MeasurementRtt = false;
    bool _NetworkDelay;
    /// <summary>
    /// Running totals of the nonzero ping samples taken in Update. They only grow, so GetPing and
    /// RTT average over the whole session.
    /// </summary>
    int _RTTTotal;
    int _RTTCount;
    int _RTTMax;

    /// <summary>
    /// Average ping at or above which Update reports a delay and CanRetry refuses.
    /// </summary>
    int _RTTLimitValue = 200;
    /// <summary>
    /// Starts at int.MaxValue so the first sample replaces it; RTTMin returns int.MaxValue until a
    /// sample arrives.
    /// </summary>
    int _RTTMin = int.MaxValue;

    /// <summary>
    /// The callback properties return a no-op delegate when nothing is set, so internal callers
    /// invoke them without a null check.
    /// </summary>
    public System.Action<DisconnectCause> OnConnectFail
	{
		private get
		{ 
			return _OnConnectFail ?? (_ => { }); 
		}
		set
		{
			_OnConnectFail = value;
		}
    }

    public System.Action<PhotonPlayer> OnSwitchHost
    {
        get { return _OnSwitchHost ?? (_ => { }); }
        set
        {
            _OnSwitchHost = value;
        }
    }

    public System.Action<PhotonPlayer> OnPlayerDisconnect
    {
        get { return _OnPlayerDisconnect ?? (_ => { }); }
        set
        {
            _OnPlayerDisconnect = value;
        }
    }

    public System.Action OnPlayerLeftRoom
    {
        get { return _OnLeftRoom ?? (() => { }); }
        set
        {
            _OnLeftRoom = value;
        }
    }

    public System.Action<bool> OnNetworkDelay
    {
        private get { return _OnNetworkDelay ?? (_ => { }); }
        set
        {
            _OnNetworkDelay = value;
        }
    }

	public bool IsError { get { return _IsError; } }

    public int MaxRetryCount
    {
        get { return _MaxRetryCount; }
        set { _MaxRetryCount = value; }
    }

    public int MaxRetryInCount
    {
        get { return _InMaxRetryCount; }
        set { _InMaxRetryCount = value; }
    }

    /// <summary>
    /// Turning measurement off also drops the OnNetworkDelay handler, so the handler must be set
    /// again after re-enabling.
    /// </summary>
    public bool MeasurementRtt
    {
        get { return _MeasurementRtt; }
        set
        {
            _MeasurementRtt = value;
            if (!_MeasurementRtt) _OnNetworkDelay = null;
        }
    }

    public bool NetworkDelay
    {
        get { return _NetworkDelay; }
    }

    public int RTTLimit
    {
        get { return _RTTLimitValue; }
        set { _RTTLimitValue = value; }
    }

    public int RTTMax
    {
        get { return _RTTMax; }
    }

    public int RTTMin
    {
        get { return _RTTMin; }
    }

    /// <summary>
    /// Integer average of all samples, or -1 before the first one (GetPing returns 0 in that case).
    /// Example: samples 80 and 120 give 200 / 2 = 100.
    /// </summary>
    public int RTT
    {
        get { return _RTTCount != 0 ? _RTTTotal / _RTTCount : -1; }
    }

    public System.Action<PhotonPlayer> OnPlayerConnected
	{
		get
		{ 
			return _OnPlayerConnect ?? (_ => { }); 
		}
		set
		{
			_OnPlayerConnect = value;
		}
    }

	/// <summary>
	/// Static so a handler can be set before any instance exists; Initialize invokes it just before
	/// connecting.
	/// </summary>
	public static System.Action OnInitialize
	{
		get
		{
			return _OnInitialize ?? (() => { });
		}
		set
		{
			_OnInitialize = value;
		}
    }

    /// <summary>
    /// These two timers pace the reachability check and the ping sampling in Update.
    /// </summary>
    IntervalController _CheckOnlineTimer = new IntervalController(0.5f);
    IntervalController _CheckRTTTimer = new IntervalController(0.5f);

    /// <summary>
    /// Restarted when the app pauses and read when it resumes, to measure the time spent in the
    /// background.
    /// </summary>
    Stopwatch _SuspendTimer = new Stopwatch();

    /// <summary>
    /// Mask of enabled log levels, shared by all instances. The default is Error | Exception, that
    /// is 1 | 8 = 9.
    /// </summary>
    [SerializeField]
    static uint _PhotonLogLevel = (uint)(PhotonLogLevel.Error | PhotonLogLevel.Exception);

    public static PhotonController Instance { get { return _Instance; } }

    public static PhotonConnectState ConnectState
    {
        get
        {
            if (_Instance == null) return PhotonConnectState.Uninitialized;
            return _Instance._ConnectState;
        }
    }
    
    public static ClientState ConnectStateDetailed
    {
        get
        {
            return PhotonNetwork.connectionStateDetailed;
        }
    }

    /// <summary>
    /// False whenever IsOnline is false, even if Photon still reports this client as master client.
    /// </summary>
    public static bool IsHost
    {
        get
        {
            if (!IsOnline) return false;
            return PhotonNetwork.isMasterClient;
        }
    }

    /// <summary>
    ///  ホストプレイヤーのインデックスを取得します。
    /// </summary>
    public static int HostPlayerIndex
    {
        get
        {
			if (Instance == null)
				return -1;

            // Returns the first slot whose player is the master client, skipping empty slots; -1
            // if no slot matches.
            for (var sendIndex = 0; sendIndex < Instance._SyncObjectList.Count; ++sendIndex)
            {
                if (Instance._SyncObjectList[sendIndex] == null) continue;
                if (Instance._SyncObjectList[sendIndex].Player == null) continue;

                if (Instance._SyncObjectList[sendIndex].Player.isMasterClient)
                {
                    return sendIndex;
                }
            }

            return -1;
        }
    }

    public static PhotonPlayer HostPlayer
    {
        get
        {
            // Searches Photon's player list rather than the slots, so it works before sync objects
            // exist. Returns null if no player is master client.
            for (int i = 0; i < PhotonNetwork.playerList.Length; ++i)
            {
                if (PhotonNetwork.playerList[i].isMasterClient)
                {
                    return PhotonNetwork.playerList[i];
                }
            }

            return null;
        }
    }

    public static bool IsDisconnected
    {
        get
        {
            // Reads Photon's detailed state and ignores the local _ConnectState, unlike IsOnline.
            return (ConnectStateDetailed == ClientState.Disconnected) ||
               (ConnectStateDetailed == ClientState.PeerCreated);
        }
    }

    public static int MemberCount
    {
        get
        {
            if (_Instance == null)
            {
                return 0;
            }

            // Counts Photon's player list, which includes this client.
            return PhotonNetwork.playerList.Count();
        }
    }

    public static PhotonPlayer[] PlayerList
    {
        get
        {
            return PhotonNetwork.playerList;
        }
    }

    public static bool IsOnline
    {
        get
        {
            if (_Instance == null)
            {
                return false;
            }

            // Transitional states such as ConnectingToServer, Joining, Defectioning or Retry still
            // count as online here.
            if (ConnectState == PhotonConnectState.DisConnectedToServer ||
                        ConnectState == PhotonConnectState.Uninitialized ||
                        ConnectState == PhotonConnectState.Defectioned)
            {
                return false;
            }

            return true;
        }
    }

    public static bool IsUnsent
    {
        get
        {
            if (_Instance == null)
            {
                return false;
            }

            if (_Instance._SelfSyncObject == null)
            {
                return false;
            }

            if (_Instance._SelfSyncObject.SyncObject == null)
            {
                return false;
            }

            // A client alone in the room always reports nothing unsent.
            if (MemberCount == 1)
            {
                return false;
            }

            return _Instance._SelfSyncObject.SyncObject.SendDataCount != 0;
        }
    }

    public static string PlayerName
    {
        get
        {
            if (_Instance == null)
            {
                return string.Empty;
            }

            return _Instance._PlayerName;
        }
    }

    public static int PlayerID
    {
        get
        {
            if (!IsOnline)
            {
                return -1;
            }

            return PhotonNetwork.player.ID;
        }
    }

    public static bool CanSync
    {
        get
        {
            if (Instance == null)
            {
                return false;
            }

            // True once this client's own sync object exists, which is when SendSyncData stops
            // being a no-op.
            return Instance._SelfSyncObject != null && Instance._SelfSyncObject.SyncObject != null;
        }
    }

    public static int RoomMemberCount
    {
        get
        {
            return PhotonNetwork.playerList.Length;
        }
    }

    public static bool IsSyncAllUser
    {
        get
        {
            if (Instance == null)
            {
                return false;
            }

            // Having fewer slots than room members means someone has no slot. After that, every
            // slot must be non-null and CanSynced, used or not, so one empty slot makes the result
            // false.
            if(Instance._SyncObjectList.Count < MemberCount)
            {
                return false;
            }

            for (int i = 0; i < Instance._SyncObjectList.Count; ++i)
            {
                if(Instance._SyncObjectList[i] == null)
                {
                    return false;
                }

                if(!Instance._SyncObjectList[i].CanSynced)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public static bool IsSyncAllRoomUser
    {
        get
        {
            if (Instance == null)
            {
                return false;
            }

            // Slots flagged IsDisConnection are skipped, so the remaining members can report as
            // synced while a dropped player is away. A slot that never had a player still makes
            // the result false.
            for (int i = 0; i < Instance._SyncObjectList.Count; ++i)
            {
                if (Instance._SyncObjectList[i] == null)
                {
                    return false;
                }

                if(Instance._SyncObjectList[i].IsDisConnection)
                {
                    continue;
                }

                if (!Instance._SyncObjectList[i].CanSynced)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public static int CanSyncCount
    {
        get
        {
            if (Instance == null)
            {
                return 0;
            }

            int count = 0;
            // Counts slots that are both non-null and CanSynced.
            for (int index = 0; index < Instance._SyncObjectList.Count; index++)
            {
                if (Instance._SyncObjectList[index] == null)
                {
                    continue;
                }

                if (!Instance._SyncObjectList[index].CanSynced)
                {
                    continue;
                }

                count++;
            }

            return count;
        }
    }

    void JoinRandomRoom()
    {
        PhotonLog(PhotonLogLevel.Information, "Joined Room Random...");
        PhotonNetwork.JoinRandomRoom();
    }
    
    /// <summary>
    /// Handles key-0 messages. parameters[0] is the key and parameters[1] the InternalSyncDataKind;
    /// the other fields depend on the kind. The outer try catches parse errors and exceptions from
    /// the branches, so a malformed message is logged and dropped.
    /// </summary>
    void InternalCallback_ReceiveData(string[] parameters)
    {
        InternalSyncDataKind kind = InternalSyncDataKind.UnKnown;
        try
        {
            kind = (InternalSyncDataKind)int.Parse(parameters[1]);
            switch (kind)
            {
                // CreateSyncData is {0, 1, playerId, index}, broadcast by the host.
                // CreateSyncObject acts on it only on the client whose ID matches.
                case InternalSyncDataKind.CreateSyncData:
                    {
                        int playerId = 0;
                        int index = 0;
                        try
                        {
                            if(parameters.Length < 3)
                            {
                                PhotonLog(PhotonLogLevel.Error, "内部データに欠損があります。 Data:" + parameters.ToStringFull());
                                return;
                            }

                            playerId = int.Parse(parameters[2]);
                            index = int.Parse(parameters[3]);
                            CreateSyncObject(playerId, index);
                        }
                        catch (Exception e)
                        {
                            PhotonLog(PhotonLogLevel.Exception, e);
                        }
                    }
                    break;
                // RTTSync has two forms. RequestPing's request has only two fields, so receivers
                // start WaitUntilRTTMeasured. The reply {0, 2, playerId, ping} stores the sender's
                // ping in that player's slot.
                case InternalSyncDataKind.RTTSync:
                    {
                        if (parameters.Length <= 3)
                        {
                            StartCoroutine(WaitUntilRTTMeasured());
                        }
                        else
                        {
                            try
                            {
                                int playerId = int.Parse(parameters[2]);
                                int rtt = int.Parse(parameters[3]);
                                SyncObjectContainer sendTo = GetSyncObject(playerId);
                                if (sendTo != null)
                                {
                                    sendTo.RTT = rtt;
                                }
                            }
                            catch (Exception e)
                            {
                                PhotonLog(PhotonLogLevel.Exception, e);
                            }
                        }
                    }
                    break;
                // CanSynced is {0, 3, playerId} and marks that player's slot ready. GetSyncObject
                // only looks at used slots, so an ID without a used slot is ignored.
                case InternalSyncDataKind.CanSynced:
                    {
                        try
                        {
                            int playerId = int.Parse(parameters[2]);
                            SyncObjectContainer sendTo = GetSyncObject(playerId);
                            if (sendTo != null)
                            {
                                sendTo.CanSynced = true;
                            }
                        }
                        catch (Exception e)
                        {
                            PhotonLog(PhotonLogLevel.Exception, e);
                        }
                    }
                    break;
                // RetrySync is {0, 4, targetId, payload}, and clients other than the target ignore
                // it. The payload is a buffered message with '|' turned into '%', so splitting on
                // '%' restores its fields.
                case InternalSyncDataKind.RetrySync:
                    {
                        if (PlayerID != int.Parse(parameters[2])) break;
                        var params4 = parameters[3].Split(new[] { '%' });
                        var num = int.Parse(params4[0]);
						// SendSyncRetryData sends '15%1' as its last RetrySync payload. On 15 the
						// rejoined client runs the force-sync and send calls below and then
						// enables RetryDialog's restart button.
						if(num == 15)
                        {
                            SystemBase<UnitController>.Instance.RunForceSyncUnit();
							SystemBase<BuildPointController>.Instance.SendForceBuildGeneralBase();
							SystemBase<BaseController>.Instance.SendForceDestroyBase();
							SystemBase<UnitController>.Instance.SendForceGeneralUnitSyncData(ChrDefine.UnitTeam.Republic);
							SystemBase<UnitController>.Instance.SendForceGeneralUnitSyncData(ChrDefine.UnitTeam.Empire);
							SystemBase<UnitController>.Instance.SendForceSoldierUnitSyncData(ChrDefine.UnitTeam.Empire);
							SystemBase<UnitController>.Instance.SendForceSoldierUnitSyncData(ChrDefine.UnitTeam.Republic);
							// Sent without buffering, so no copy is kept for other disconnected
							// slots.
							SendSyncDataNotBuffering(
                                PhotonSyncDataType.UnitSync,
                                "{0}|{1}".Replacement(37, 0));
                            SystemBase<UnitController>.Instance.SendForceDestroyGeneralUnit();

                            SingletonByMonoBehaviour<RetryDialog>.Instance.SetRestartButton();
                        }
						else
                        {
							try
							{
								// Any other payload is dispatched as if it had arrived directly:
								// params4[0] picks the handler, and the whole split array is
								// passed on, ending with the '1' that SendSyncData appended when
								// buffering. Example: buffered '5|a|b|1' arrives as '5%a%b%1', and
								// handler 5 gets {5, a, b, 1}.
								this._ReceiveDataCallback[num].Invoke(params4);
							}
							catch (Exception e)
							{
								PhotonLog(PhotonLogLevel.Exception, e);
							}
						}
                    }
                    break;
				// RetryRestart is {0, 5, uniqueId}. It carries no target ID, so every receiver
				// calls ConnectionPlayer.
				case InternalSyncDataKind.RetryRestart:
					{
						SingletonByMonoBehaviour<ObjectPlayer>.Instance.ConnectionPlayer(int.Parse(parameters[2]));
					}
	                break;
                case InternalSyncDataKind.UnKnown:
                default:
                    PhotonLog(PhotonLogLevel.Error, "不明なデータを受信しました。 Data:" + parameters.ToStringFull());
                    break;
            }
        }
        catch (Exception e)
        {
            PhotonLog(PhotonLogLevel.Exception, e);
        }
    }

    /// <summary>
    /// Only the client named by playerId continues. It spawns its sync object over the network with
    /// {playerId, index} as instantiation data, and other clients read that in
    /// InstantiateByPhotonSyncObject to fill the same slot. The local slot becomes _SelfSyncObject
    /// and is announced with CanSynced. Example: the host broadcasts CreateSyncData for player 7,
    /// index 2; only client 7 gets past the first check, creates Player2 and sends {0, 3, 7}.
    /// </summary>
    void CreateSyncObject(int playerId, int index)
    {
        if (PhotonNetwork.player.ID != playerId)
        {
            return;
        }

        if (index < 0 || index >= _SyncObjectList.Count)
        {
            PhotonLog(PhotonLogLevel.Error, "同期オブジェクトのインデックスが範囲外です。 Index:" + index);
            return;
        }

        // Kept so a retry can reclaim this slot.
        _BackupSyncIndex = index;
            
        var g = PhotonNetwork.Instantiate("PhotonSyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { playerId, index });
        g.name = "Player" + index;
        _SyncObjectList[index].SyncObject = g.GetComponentSafe<PhotonSyncObject2>();
        _SyncObjectList[index].IsUsed = true;
        _SyncObjectList[index].Player = PhotonNetwork.player;
        _SelfSyncObject = _SyncObjectList[index];
        _SelfSyncObject.CanSynced = true;

        // Uses the buffering send, so slots flagged IsDisConnection keep a copy for replay.
        SendSyncData(PhotonSyncDataType.PhotonSyncData, "{0}|{1}".Replacement((int)InternalSyncDataKind.CanSynced, PlayerID));
    }

    /// <summary>
    /// Looks only at used slots and returns the first one with this player ID, or null.
    /// </summary>
    SyncObjectContainer GetSyncObject(int playerId)
    {
        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if(!_SyncObjectList[index].IsUsed)
            {
                continue;
            }

            if (_SyncObjectList[index].PlayerId == playerId)
            {
                return _SyncObjectList[index];
            }
        }

        return null;
    }

    /// <summary>
    /// Waits up to 5 seconds of frame time for Photon to report a nonzero ping, then replies either
    /// way. The ping is read again for the reply, so after a timeout it may be 0.
    /// </summary>
    IEnumerator WaitUntilRTTMeasured()
    {
        float timeout = 5.0f;
        while (true)
        {
            timeout -= Time.deltaTime;
            int rtt = PhotonNetwork.GetPing();
            if (timeout <= 0)
            {
                break;
            }
            else if (rtt > 0)
            {
                break;
            }

            yield return 0;
        }

        // 2 is InternalSyncDataKind.RTTSync. With four fields, receivers take the branch that
        // stores the value.
        SendSyncData(PhotonSyncDataType.PhotonSyncData, 2 + "|" + PlayerID + "|" + PhotonNetwork.GetPing());
    }

    /// <summary>
    /// True only when this client has its own slot and every slot is non-null and in use.
    /// </summary>
    bool CheckAllSyncObjectCreate()
    {
        if (_SelfSyncObject == null)
        {
            return false;
        }

        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if (_SyncObjectList[index] == null)
            {
                return false;
            }

            if (!_SyncObjectList[index].IsUsed)
            {
                return false;
            }
        }

        return true;
    }
    
	/// <summary>
	/// Checks reachability once a second for up to 15 seconds. If the network never returns, the
	/// retry failure is reported; otherwise it connects with the same settings as Initialize.
	/// Because _RetryConnecting is already set, OnConnectedToMaster then rejoins the room.
	/// </summary>
	IEnumerator ReConnectCoroutine()
	{
		var w = new WaitForSeconds(1);
		int count = 15;
		bool not_reachable = false;
		//到達可能なネットワークになるまで接続待機する。15秒経っても接続できなかった場合はリトライ失敗とする
		while (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield return w;
			count--;
			if (count <= 0)
			{
				not_reachable = true;
				break;
			}
		}

		//リトライ処理に移行できなかった場合はリトライ失敗ダイアログを表示する
		if (not_reachable)
		{
			if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
			{
				SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByRetry(RetryFail, RetryDialog.RetryStep.Error);
			}
		}
		else
		{
			ConnectServer(LoaderSetting_Method.urltarget_instance.PhotonServerAddress,
								  LoaderSetting_Method.urltarget_instance.PhotonServerPortNo,
                                  LoaderSetting_Method.urltarget_instance.PhotonAppID,
								  (ConnectionProtocol)(byte)LoaderSetting_Method.urltarget_instance.PhotonServerProtocol,
								  LoaderSetting.instance.bundleVersion);
		}

		yield break;
	}
    
	/// <summary>
	/// Runs on every remaining client when a player matching an unused slot's BackUpUserName joins
	/// during battle. The host first waits for its own sync object, claims the slot for the
	/// newcomer and sends CreateSyncData. Every client then waits until the slot is ready before
	/// replaying what it buffered.
	/// </summary>
	IEnumerator SendSyncRetryData(PhotonPlayer _newPlayer, int _index)
	{
		WaitForEndOfFrame w = new WaitForEndOfFrame();
		// Non-hosts skip this wait. If this client stops being host during the wait, the loop ends
		// and the claim below is skipped.
		while(IsHost)
		{
			yield return w;
			if(CanSync)
			{
				break;
			}
		}

		if(IsHost)
		{
			_SyncObjectList[_index].IsUsed = true;
			_SyncObjectList[_index].Player = _newPlayer;
			SendSyncDataNotBuffering(PhotonSyncDataType.PhotonSyncData, "{0}|{1}|{2}".Replacement((int)InternalSyncDataKind.CreateSyncData, _newPlayer.ID, _index));
		}

		// The slot becomes CanSynced when the rejoined player's object reaches
		// InstantiateByPhotonSyncObject, or when their CanSynced message arrives.
		while(_SyncObjectList[_index].CanSynced == false)
		{
			yield return w;
		}

		SyncObjectContainer container = _SyncObjectList[_index];
		// Messages this client sent while the slot was disconnected go only to that player, as
		// RetrySync payloads with '|' replaced by '%' so each stays one field. RequestPing
		// refreshes ping values at the same time.
		if (container.sendBufferData.Any())
        {
            RequestPing();
            for (int index = 0; index < container.sendBufferData.Count; index++)
            {
                string data = container.sendBufferData[index].Replace('|', '%');
                SendSyncDataNotBuffering(PhotonSyncDataType.PhotonSyncData, "{0}|{1}|{2}".Replacement((int)InternalSyncDataKind.RetrySync, _newPlayer.ID, data));
            }

			// Cleared so a later rejoin does not replay the same data again.
			container.sendBufferData.Clear();
        }

        //リトライ成功直後に送信する明に重要なデータの送信
	    SendSeriousRetryData(_newPlayer.ID);

	    // RetryRestart is sent only while this client's RetryDialog is not showing.
	    if (SingletonByMonoBehaviour<RetryDialog>.Instance != null && !SingletonByMonoBehaviour<RetryDialog>.Instance.GetActive())
        {
            SendSyncDataNotBuffering(PhotonSyncDataType.PhotonSyncData, "{0}|{1}".Replacement(
                (int)InternalSyncDataKind.RetryRestart,
                SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.UniqueID));
        }

        // The final '15%1' marker goes after all replayed and key data, and triggers the rejoined
        // client's force sync and restart button.
        SendSyncDataNotBuffering(PhotonSyncDataType.PhotonSyncData, ("{0}|{1}|{2}".Replacement(
        (int)InternalSyncDataKind.RetrySync,
        _newPlayer.ID,
        15 + "%1")));
        Debug.Log("Retry Buffer Data : " + 15 + "%1");

        yield break;
	}

    /// <summary>
    /// Sends state that is pushed regardless of the buffers. Every client sends its build point
    /// cache. Only the host goes on to send forced unit data, destroyed base IDs addressed to _id,
    /// general element holders, GameLeft players, victory points and the current battle step.
    /// </summary>
    void SendSeriousRetryData(int _id)
    {
        //ビルドポイントのシリアルナンバー
        if (SystemBase<BuildPointController>.Instance.BuildGeneralBaseCache.Any())
        {
            for (int i = 0; i < SystemBase<BuildPointController>.Instance.BuildGeneralBaseCache.Count(); i++)
            {
                SendSyncDataNotBuffering(PhotonSyncDataType.BasePointSync,
                    SystemBase<BuildPointController>.Instance.BuildGeneralBaseCache[i]);
            }
        }

        if (!IsHost) return;
        StringBuilder sb = new StringBuilder();

        //一般兵の強制生成
        if (SystemBase<UnitController>.Instance != null)
        {
            SystemBase<UnitController>.Instance.SendForceSoldierUnitSyncData(ChrDefine.UnitTeam.Empire, true);
            SystemBase<UnitController>.Instance.SendForceSoldierUnitSyncData(ChrDefine.UnitTeam.Republic, true);
            SystemBase<UnitController>.Instance.SendForceGeneralUnitSyncData(ChrDefine.UnitTeam.Empire, true);
            SystemBase<UnitController>.Instance.SendForceGeneralUnitSyncData(ChrDefine.UnitTeam.Republic, true);
            SystemBase<UnitController>.Instance.SendForceDestroyGeneralUnit();
        }

        //破壊された要塞、輸送船のシリアルナンバー
        var baseDestroyIDs = SystemBase<BaseController>.Instance.DestroyedBaseUniqueIDs;
        if (baseDestroyIDs.Any())
        {
            for (int i = 0; i < baseDestroyIDs.Count; i++)
            {
                // For each ID, sb becomes '7%' + '7%' + id + '%1', so the target dispatches it to
                // handler 7 with fields {7, 7, id, 1}. sb is emptied after each send.
                sb.Append(7)
                    .Append('%').Append(baseDestroyIDs[i]);

                sb.Insert(0, string.Format("{0}%", 7)).Append("%1");
                SendSyncDataNotBuffering(PhotonSyncDataType.PhotonSyncData,
                    "{0}|{1}|{2}".Replacement((int) InternalSyncDataKind.RetrySync, _id, sb.ToString()));
                sb.Length = 0;
            }
        }

        //ジェネラルゲージ
        foreach (var p in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList())
        {
            // This loop sends only the first holder of a general element; the loop below sends one
            // message for every holder.
            if (p != null && p.HaveGeneralElement)
            {
                SendSyncDataNotBuffering(PhotonSyncDataType.GeneralElement, p.UniqueID + "|" + (int)p.OwnTeam + "|1");
                break;
            }
        }

        //ゲームに参加していない人
        foreach (var p in SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerList())
        {
            if (p != null && p.CheckChrFlag(ChrDefine.ChrFlag.GameLeft))
            {
                // Each GameLeft player gets a PlayerSync payload of 36 and their unique ID; sb is
                // reused and emptied after each one.
                sb.Append(36).Append('|').Append(p.UniqueID);
                SendSyncDataNotBuffering(PhotonSyncDataType.PlayerSync, sb.ToString());
                sb.Length = 0;
            }

            if (p != null && p.HaveGeneralElement)
            {
                SendSyncDataNotBuffering(
                    PhotonSyncDataType.GeneralElement,
                    p.UniqueID + "|" + (int)p.OwnTeam + "|1");
            }
        }

        //VPの整合性を担保する
        if (SingletonByMonoBehaviour<BattleScoreManager>.HasInstance())
        {
            SingletonByMonoBehaviour<BattleScoreManager>.Instance.ForcedSyncVictoryPoint();
        }

        //BattlePauseからBattleMainに戻す
        SendSyncDataNotBuffering(
            PhotonSyncDataType.BattleProcess,
            ((int)SingletonByMonoBehaviour<BattleProcessController>.Instance.Step).ToString());
    }

    /// <summary>
    /// Every 2 seconds, while _RunRetryCoroutine holds, it tries JoinRoom again until
    /// MaxRetryInCount reaches 0, then reports the retry failure and disconnects. The state is set
    /// to Retry before each try because JoinRoom returns early while it is Joining. Example: with 5
    /// allowed, the first failure leaves 4, so four more joins are made and it gives up on the next
    /// tick.
    /// </summary>
    IEnumerator RetryConnectCoroutine()
    {
        var w = new WaitForSeconds(2.0f);
        while (_RunRetryCoroutine)
        {
            yield return w;

            if (MaxRetryInCount > 0)
            {
                _ConnectState = PhotonConnectState.Retry;
                MaxRetryInCount -= 1;
                JoinRoom(_RoomName);
            }
            else
            {
                _RetryConnecting = false;
                if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
                {
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByRetry(RetryFail, RetryDialog.RetryStep.Error);
                }

                DisconnectServer();
                break;
            }
        }

        _RunRetryCoroutine = false;
    }

    /// <summary>
    /// Besides the listed cases, _CanRetry must be true, which requires another member in the room.
    /// GetPing is the average over all samples so far, not the latest ping.
    /// </summary>
    bool CanRetry()
    {
        //リトライできる条件かを検証する
        //リトライできない条件
        //・RTTが規定リトライ回数を超えた場合
        //・バトル中以外ではリトライはしない
        //・PhotonServerから切断されたサスペンドは切断される前の状態に戻す
        if (GetPing() >= RTTLimit)
        {
            return false;
        }

        bool isBattle = BattleProcessController.CheckProcess(BattleProcessStep.BattleMain)
            || BattleProcessController.CheckProcess(BattleProcessStep.BattlePause);
        return !_ReturnSuspend && isBattle != false && _CanRetry;
    }

    /// <summary>
    /// Registers the instance and the Photon event hook, and installs a default OnSwitchHost
    /// handler: during battle, if the new master client's player is flagged GameLeft, host moves to
    /// the lowest-ping other player. Assigning OnSwitchHost later replaces this handler.
    /// </summary>
    void Awake()
    {
        _Instance = this;
        PhotonNetwork.OnEventCall += OnPhotonEventCallback;
		this.OnSwitchHost = (PhotonPlayer newHost) =>
		{
			if (BattleProcessController.CheckProcess(BattleProcessStep.BattleMain) || BattleProcessController.CheckProcess(BattleProcessStep.BattlePause))
			{
                var core = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore((uint) IndexOf(newHost));
                if (core != null && core.CheckChrFlag(ChrDefine.ChrFlag.GameLeft))
                {
                    Instance.ChangeHostToFastUser(true);
                }
            }
		};
    }

    /// <summary>
    /// Removes the handler added in Awake from PhotonNetwork's static event.
    /// </summary>
    void OnDestroy()
    {
        PhotonNetwork.OnEventCall -= OnPhotonEventCallback;
    }

    /// <summary>
    /// Pausing restarts the stopwatch; resuming compares the pause with
    /// PhotonNetwork.BackgroundTimeout, which Initialize sets to 10 seconds. Example: 12 seconds
    /// away sets _ReturnSuspend and shows the suspend error; 3 seconds away clears the flag if
    /// still online. An unreachable network after resume also ends in the suspend error.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            _SuspendTimer.Stop();

            if (_SuspendTimer.Elapsed.TotalSeconds > PhotonNetwork.BackgroundTimeout)
            {
                _ReturnSuspend = true;
                if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
                {
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorBySuspend();
                    return;
                }
            }
            else
            {
                if (IsOnline)
                {
                    _ReturnSuspend = false;
                }
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorBySuspend();
                return;
            }
        }
        else
        {
            _SuspendTimer.Reset();
            _SuspendTimer.Start();
        }
    }

    void Update()
    {
        //オンライン中にモバイル通信環境がない場合
        if (_Instance._CheckOnlineTimer.UpdateTime() && Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Checked at the online timer's pace; when the network is unreachable the Photon
            // connection is dropped.
            PhotonNetwork.Disconnect();
        }

        // Zero readings are skipped, so pings taken before Photon has a value do not pull the
        // average down.
        if (_CheckRTTTimer.UpdateTime())
        {
            int ping = PhotonNetwork.GetPing();
            if(ping != 0)
            {
                _RTTTotal += ping;
                _RTTCount += 1;
                if (_RTTMax < ping) _RTTMax = ping;
                if (_RTTMin > ping) _RTTMin = ping;
            }
        }
        
        // The delay check below runs only with measurement on and while online.
        if (!_MeasurementRtt || !IsOnline)
        {
            return;
        }
		// Edge-triggered: OnNetworkDelay fires with true once when the average reaches RTTLimit,
		// and with false once when it falls back. Example with the default 200: averages 150, 210,
		// 230, 190 fire true at 210 and false at 190.
		if(Instance.GetPing() >= RTTLimit)
		{
			if(!this._NetworkDelay)
			{
				this.OnNetworkDelay(true);
			}
			this._NetworkDelay = true;
		}
		else
		{
			if(this._NetworkDelay)
			{
				this.OnNetworkDelay(false);
			}
			this._NetworkDelay = false;
        }
    }

    // Photon - Network Callback //
    void OnConnectedToMaster()
    {
        // Follows ConnectServer. During a retry it goes straight on to rejoin the saved room.
        PhotonLog(PhotonLogLevel.Information, "Connected Master");
        _ConnectState = PhotonConnectState.ConnectedToServer;

        // リトライ対応   
        if (_RetryConnecting)
        {
            PhotonLog(PhotonLogLevel.Information, "Retry Create Room");
            JoinRoom(_RoomName);
        }
    }

    /// <summary>
    /// A drop in Retry state that did not come from a long suspend starts reconnecting; any other
    /// drop sets DisConnectedToServer. A suspend-caused drop also shows the suspend error, and the
    /// suspend flag is cleared in every case.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        PhotonLog(PhotonLogLevel.Information, "Disconnected Photonserver");

        if (_ReturnSuspend == false && _ConnectState == PhotonConnectState.Retry)
        {
			PhotonLog(PhotonLogLevel.Information, "Retry Connect Server");
			//リトライに失敗した、もしくは通信障害などで切断された
			_RetryConnecting = true;
			StartCoroutine(ReConnectCoroutine());
		}
		else
        {
            _ConnectState = PhotonConnectState.DisConnectedToServer;
        }

        if (_ReturnSuspend)
        {
            if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
            {
                SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorBySuspend();
            }
        }
        _ReturnSuspend = false;
    }

    void OnJoinedLobby()
    {
        PhotonLog(PhotonLogLevel.Information, "Joined Lobby");
    }

    /// <summary>
    /// Retry is enabled once the room has another member. After a successful retry this spends one
    /// MaxRetryCount, refills MaxRetryInCount from settings, stops RetryConnectCoroutine and reuses
    /// the saved slot index. Only the master client creates its own sync object here; other clients
    /// wait for the host's CreateSyncData.
    /// </summary>
    void OnJoinedRoom()
    {
        int createSyncIndex = 0;
        PhotonLog(PhotonLogLevel.Information, "Joined Room");
        _ConnectState = PhotonConnectState.Joined;

        if (MemberCount != 1)
        {
            _CanRetry = true;
        }

        // リトライ対応
        if (_RetryConnecting)
        {
            _RetryConnecting = false;

            RetrySettingInfo[] settingInfo = RetrySettingInfoGetter.GetRetrySettingInfo();
            MaxRetryCount -= 1;
			MaxRetryInCount = settingInfo[0].retryInMax;
			SingletonByMonoBehaviour<ObjectPlayer>.Instance.SuccessfulRetry();

            createSyncIndex = _BackupSyncIndex;
            _RunRetryCoroutine = false;
        }

        if (!IsHost)
        {
            return;
        }

        CreateSyncObject(PhotonNetwork.player.ID, createSyncIndex);
    }

    void OnLeftLobby()
    {
        PhotonLog(PhotonLogLevel.Information, "Lefted Lobby");
    }

    /// <summary>
    /// Ignored once Defectioned. An unintended leave during battle with retries left switches to
    /// Retry; with none left it shows the Max error. Any other leave notifies OnPlayerLeftRoom,
    /// sets Defectioned and empties every slot, so IsOnline becomes false.
    /// </summary>
    void OnLeftRoom()
    {
        if (_ConnectState == PhotonConnectState.Defectioned)
        {
            return;
        }

        PhotonLog(PhotonLogLevel.Information, "Lefted Room");

        if (!_CanDisconnected && CanRetry())
        {
            if (MaxRetryCount > 0)
            {
                // ExecuteRetry runs only on entering Retry, not again while already in that state.
                if (_ConnectState != PhotonConnectState.Retry)
                {
                    PhotonLog(PhotonLogLevel.Information, "Pre Retry");
                    _ConnectState = PhotonConnectState.Retry;
                    //リトライの際に行うことを処理する
                    SingletonByMonoBehaviour<ObjectPlayer>.Instance.ExecuteRetry();
                }

                return;
            }

            SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByRetry(RetryFail, RetryDialog.RetryStep.Max);
            return;
        }

        OnPlayerLeftRoom();
        _ReturnSuspend = false;
        _ConnectState = PhotonConnectState.Defectioned;
        _SelfSyncObject = null;

        SyncObjectContainer container = null;
        for (int index = 0; index < _SyncObjectList.Count(); index++)
        {
            container = _SyncObjectList[index];
            container.IsUsed = false;
            container.CanSynced = false;
            container.SyncObject = null;
            container.Player = null;
        }
    }

    /// <summary>
    /// During battle, a newcomer whose name matches the BackUpUserName of an unused slot counts as
    /// a rejoin, and SendSyncRetryData runs on this client whether it is host or not. Otherwise
    /// only the host assigns the first unused slot and broadcasts CreateSyncData.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        PhotonLog(PhotonLogLevel.Information, "Connected Player. Name:{0}".Replacement(newPlayer.name));

        this.OnPlayerConnected(newPlayer);
        _CanRetry = true;

        if (BattleProcessController.CheckProcess(BattleProcessStep.BattleMain) || BattleProcessController.CheckProcess(BattleProcessStep.BattlePause))
        {
            for (int index = 0; index < _SyncObjectList.Count; index++)
            {
                if (_SyncObjectList[index].IsUsed)
                {
                    continue;
                }

                // BackUpUserName holds the name of the slot's first occupant and is kept after
                // they leave, which ties a returning player to their old slot.
                if (_SyncObjectList[index].BackUpUserName != newPlayer.name)
                {
                    continue;
                }

                StartCoroutine(SendSyncRetryData(newPlayer, index));
                return;
            }
        }

        if (!IsHost)
        {
            return;
        }

        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if (_SyncObjectList[index].IsUsed)
            {
                continue;
            }

            _SyncObjectList[index].IsUsed = true;
            _SyncObjectList[index].Player = newPlayer;

            SendSyncData(PhotonSyncDataType.PhotonSyncData, "{0}|{1}|{2}".Replacement((int)InternalSyncDataKind.CreateSyncData, newPlayer.ID, index));

            break;
        }
    }

    /// <summary>
    /// Frees the departed player's slot but flags it IsDisConnection, so SendSyncData starts
    /// buffering for them and SendSyncRetryData can replay on their return.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        PhotonLog(PhotonLogLevel.Information, "Disconnected Player. Name:{0}".Replacement(otherPlayer.name));

        OnPlayerDisconnect(otherPlayer);

        if (MemberCount == 1)
        {
            _CanRetry = false;
        }

        SyncObjectContainer container = GetSyncObject(otherPlayer.ID);
        if(container == null)
        {
            PhotonLog(PhotonLogLevel.Error, "Not Find SyncObject. Id:" + otherPlayer.ID);
            return;
        }
        container.IsUsed = false;
		container.IsDisConnection = true;
        container.CanSynced = false;
        container.SyncObject = null;
        container.Player = null;
    }

    /// <summary>
    /// A failed create falls back to joining the same room name.
    /// </summary>
    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        PhotonLog(PhotonLogLevel.Information, "Can't Create Room.Connect to the " + _RoomName);

        JoinRoom(_RoomName);
    }

    /// <summary>
    /// During a retry, only the first failure starts RetryConnectCoroutine and spends one
    /// MaxRetryInCount. Later failures only log, because the running coroutine keeps retrying.
    /// </summary>
    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        _IsError = true;
        PhotonLog(PhotonLogLevel.Information, "Can't Join Room.\nErrorCode:{0}\nMessage:{1}".Replacement(codeAndMsg.Length < 1 ? "NoCode" : codeAndMsg[0],
                                                                                                           codeAndMsg.Length < 2 ? "NoMessage" : codeAndMsg[1]));
        if (_RetryConnecting && !_RunRetryCoroutine)
        {
            //リトライ失敗時に以降の挙動を実行するコルーチン
            _RunRetryCoroutine = true;
            MaxRetryInCount -= 1;
            StartCoroutine(RetryConnectCoroutine());
        }
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        PhotonLog(PhotonLogLevel.Error, "Failed To Connect To Photon Server.Cause:" + cause.ToString());
    }

    /// <summary>
    /// Only retry-eligible failures are examined: ignored while already reconnecting, turned into
    /// Retry with ExecuteRetry while retries remain, otherwise reported as the Max error.
    /// OnConnectFail runs on every path except those two early returns.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        if (CanRetry())
        {
            PhotonLog(PhotonLogLevel.Error, "Connection Fail.Cause:"  + cause.ToString());

            // リトライ中にOnConnectionFailがおきたらリトライ対応
            if (_RetryConnecting)
            {
                PhotonLog(PhotonLogLevel.Information, "Retrying");
                return;
            }

            if (!_CanDisconnected)
            {
                if (MaxRetryCount > 0)
                {
                    // リトライ──────────────
                    PhotonLog(PhotonLogLevel.Information, "Pre Retry");
                    _ConnectState = PhotonConnectState.Retry;
                    //リトライの際に行うことを処理する
                    SingletonByMonoBehaviour<ObjectPlayer>.Instance.ExecuteRetry();
                    return;
                }
                if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance())
                {
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.OnBattleErrorByRetry(RetryFail, RetryDialog.RetryStep.Max);
                }
            }
        }
        _ReturnSuspend = false;

        this.OnConnectFail(cause);
    }

    void OnOwnershipRequest(object[] viewAndPlayer)
    {
        PhotonView view = viewAndPlayer[0] as PhotonView;
        PhotonPlayer requestingPlayer = viewAndPlayer[1] as PhotonPlayer;

        PhotonLog(PhotonLogLevel.Information, "Ownership Request.Player:{0}. Requests ownership of:{1}.".Replacement(requestingPlayer, view));
    }

    /// <summary>
    /// Forwards to OnSwitchHost, whose default handler from Awake may move host again.
    /// </summary>
    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        PhotonLog(PhotonLogLevel.Information, "MasterClient Switched.Player:" + newMasterClient.name);
        
        this.OnSwitchHost(newMasterClient);
    }

    void OnPhotonEventCallback(byte eventCode, object content, int senderId)
    {
        PhotonLog(PhotonLogLevel.Information, "PhotonEvnetCall:{0} {1} {2}".Replacement(eventCode, content, senderId));
    }

    /// <summary>
    /// Photonのログを出力する
    /// </summary>
    /// <param name="level">出力するログレベル</param>
    /// <param name="log">出力する内容</param>
    public static void PhotonLog(PhotonLogLevel level, object log)
    {
        // The level must be a single flag: a combined value passes this mask test but matches no
        // case, so nothing is printed. With Exception, log must be an Exception because it is cast
        // to one.
        if ((_PhotonLogLevel & (uint)level) == 0)
        {
            return;
        }

        switch (level)
        {
            case PhotonLogLevel.Error:
                Debug.LogError("Photon Error:" + log);
                break;
            case PhotonLogLevel.Information:
                Debug.Log("<color=blue>Photon Information</color>:" + log);
                break;
            case PhotonLogLevel.Warning:
                Debug.LogWarning("Photon Warning:" + log);
                break;
            case PhotonLogLevel.Exception:
                Debug.LogException((System.Exception)log);
                break;
            case PhotonLogLevel.SendData:
                Debug.Log("<color=green>Photon SendData</color>:" + log);
                break;
            case PhotonLogLevel.ReceiveData:
                Debug.Log("<color=green>Photon ReceiveData</color>:" + log);
                break;
        }
    }

    /// <summary>
    /// Sets the given bits in the shared mask; the uint overloads take raw masks such as 1 | 2.
    /// </summary>
    public static void AddLogLevel(PhotonLogLevel level)
    {
        _PhotonLogLevel |= (uint)level;
    }

    public static void AddLogLevel(uint level)
    {
        _PhotonLogLevel |= level;
    }

    /// <summary>
    /// Clears the given bits in the shared mask.
    /// </summary>
    public static void RemoveLogLevel(PhotonLogLevel level)
    {
        _PhotonLogLevel &= ~(uint)level;
    }

    public static void RemoveLogLevel(uint level)
    {
        _PhotonLogLevel &= ~level;
    }

    /// <summary>
    /// Call once, before anything touches the slots; a second call throws on the duplicate key 0 in
    /// Dictionary.Add. It sets send rates and a 10-second background timeout, and names the local
    /// player with the game user ID so IndexOf and rejoin matching can compare names. It then
    /// creates playerNum empty slots, registers the internal handler, fires OnInitialize and
    /// connects.
    /// </summary>
    public void Initialize(int playerNum)
    {
        _PlayerName = null;
		PhotonNetwork.sendRate = SendRate;
		PhotonNetwork.sendRateOnSerialize = SendRate;
		PhotonNetwork.BackgroundTimeout = 10.0f; 
        _PlayerName = Account.Param.gameuser_id;
        PhotonNetwork.playerName = _PlayerName;
        _SyncObjectList = new List<SyncObjectContainer>(playerNum);
        for (int i = 0; i < playerNum; ++i)
        {
            _SyncObjectList.Add(new SyncObjectContainer());
        }
        _ReceiveDataCallback.Add((int)InternalSyncDataKind.UnKnown, InternalCallback_ReceiveData);

		OnInitialize();
		ConnectServer(
			LoaderSetting_Method.urltarget_instance.PhotonServerAddress,
			LoaderSetting_Method.urltarget_instance.PhotonServerPortNo,
            LoaderSetting_Method.urltarget_instance.PhotonAppID,
			(ConnectionProtocol)(byte)LoaderSetting_Method.urltarget_instance.PhotonServerProtocol,
			LoaderSetting.instance.bundleVersion);
	}

	/// <summary>
	/// デフォルトでサーバーに繋ぐ。あくまで緊急用
	/// </summary>
	public void ConnectServer(string _version = "default")
	{
		// Connects with the same server settings Initialize uses.
		ConnectServer(
			LoaderSetting_Method.urltarget_instance.PhotonServerAddress,
			LoaderSetting_Method.urltarget_instance.PhotonServerPortNo,
            LoaderSetting_Method.urltarget_instance.PhotonAppID,
			(ConnectionProtocol)(byte)LoaderSetting_Method.urltarget_instance.PhotonServerProtocol,
			LoaderSetting.instance.bundleVersion);
	}

	/// <summary>
	/// Refuses if Photon is already connected. It clears the intended-disconnect flag so a later
	/// loss can retry, and forces online mode before connecting; OnConnectedToMaster follows.
	/// </summary>
	public void ConnectServer(string serverAdress, int port, string appID, ConnectionProtocol protocol, string version)
    {
        if(PhotonNetwork.connected)
        {
            PhotonLog(PhotonLogLevel.Error, "Already connected.");
            return;
        }

        _CanDisconnected = false;
        _ConnectState = PhotonConnectState.ConnectingToServer;
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.SwitchToProtocol(protocol);
        PhotonNetwork.ConnectToMaster(serverAdress, port, appID, version);
    }

    /// <summary>
    /// Does nothing if a disconnect was already requested or Photon is already disconnecting or
    /// disconnected. Setting _CanDisconnected and leaving Retry state first keeps the resulting
    /// callbacks from starting a retry.
    /// </summary>
    public void DisconnectServer()
    {
        if (_CanDisconnected)
        {
			return;
        }

        switch (PhotonNetwork.connectionStateDetailed)
        {
            case ClientState.Disconnecting:
            case ClientState.Disconnected:
            case ClientState.PeerCreated:
            case ClientState.DisconnectingFromMasterserver:
                return;
        }

        _ConnectState = PhotonConnectState.DisconnectingToServer;
        _CanDisconnected = true;

        PhotonLog(PhotonLogLevel.Information, "Call DisconnectServer");
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// MaxPlayers is a byte, so counts above 255 wrap (300 becomes 44). Unlike CreateOrJoinRoom,
    /// this leaves _ConnectState unchanged.
    /// </summary>
    public bool CreateRoom(string roomName, int roomUserMaxCount)
    {
        _RoomName = roomName;
        RoomOptions option = new RoomOptions();
        option.IsVisible = true;
        option.IsOpen = true;
        option.MaxPlayers = (byte)roomUserMaxCount;
        _CanDisconnected = false;

        return PhotonNetwork.CreateRoom(roomName, option, TypedLobby.Default);
    }

    /// <summary>
    /// Ignored while Joining or Joined. A null or empty name joins a random room; a given name is
    /// kept in _RoomName for retries.
    /// </summary>
    public void JoinRoom(string roomName)
    {
        if (ConnectState == PhotonConnectState.Joined ||
            ConnectState == PhotonConnectState.Joining)
        {
            return;
        }

        _ConnectState = PhotonConnectState.Joining;
        _CanDisconnected = false;
        if (roomName.IsNullOrEmpty())
        {
            JoinRandomRoom();
        }
        else
        {
            PhotonLog(PhotonLogLevel.Information, "Try Join Room. Name:" + roomName);
            PhotonNetwork.JoinRoom(roomName);

            _RoomName = roomName;
        }
    }

    /// <summary>
    /// Creates the room if it is missing, otherwise joins it. Setting Joining makes a JoinRoom call
    /// in the meantime a no-op.
    /// </summary>
    public bool CreateOrJoinRoom(string roomName, int roomUserMaxCount)
    {
        _RoomName = roomName;
        RoomOptions option = new RoomOptions();
        option.IsVisible = true;
        option.IsOpen = true;
        option.MaxPlayers = (byte)roomUserMaxCount;

        _ConnectState = PhotonConnectState.Joining;

        PhotonLog(PhotonLogLevel.Information, "Try Join Or Create Room. Name:" + roomName);

        _RoomName = roomName;
        _CanDisconnected = false;

        return PhotonNetwork.JoinOrCreateRoom(roomName, option, TypedLobby.Default);
    }

    /// <summary>
    /// Only acts while Joining or Joined; OnLeftRoom completes the state change.
    /// </summary>
    public void LeaveRoom()
    {
        if (ConnectState != PhotonConnectState.Joined &&
            ConnectState != PhotonConnectState.Joining)
        {
            return;
        }

        _ConnectState = PhotonConnectState.Defectioning;
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// Queues 'type|data' on this client's sync object. Each slot flagged IsDisConnection also
    /// keeps 'type|data|1' for replay; empty data is not kept. Example: type 5 with 'a|b' sends
    /// '5|a|b' and buffers '5|a|b|1'.
    /// </summary>
    public void SendSyncData(PhotonSyncDataType syncDataType, string sendData)
    {
        if (_SelfSyncObject == null || _SelfSyncObject.SyncObject == null)
        {
            return;
        }

        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if (_SyncObjectList[index].IsDisConnection)
            {
                if (!sendData.IsNullOrEmpty())
                {
                    _SyncObjectList[index].sendBufferData.Add((int)syncDataType + "|" + sendData + "|1");
                }
            }
        }

        _SelfSyncObject.SyncObject.SetSendData((int)syncDataType + "|" + sendData);
    }

    /// <summary>
    /// Same as SendSyncData but keeps no copy for disconnected slots; the replay and retry code
    /// uses it.
    /// </summary>
    public void SendSyncDataNotBuffering(PhotonSyncDataType syncDataType, string sendData)
    {
        if (_SelfSyncObject == null || _SelfSyncObject.SyncObject == null)
        {
            return;
        }

        _SelfSyncObject.SyncObject.SetSendData((int)syncDataType + "|" + sendData);
    }

    public void SendSyncData(PhotonSyncDataType syncDataType, object[] sendDatas)
    {
        if (_SelfSyncObject == null)
        {
            return;
        }

        _SendDataBuilder.Length = 0;
        for (int index = 0; index < sendDatas.Length; index++)
        {
            // Elements are joined by '|' as in the string overload: {3, "x"} is sent as "type|3|x".
            if (index > 0) _SendDataBuilder.Append("|");
            _SendDataBuilder.Append(sendDatas[index]);
        }

        SendSyncData(syncDataType, _SendDataBuilder.ToString());
    }

    /// <summary>
    /// Goes out as an RPC named OnSendSyncDataOnRPC on this client's sync object instead of through
    /// the send queue.
    /// </summary>
    public void SendSyncDataOnRPC(PhotonSyncDataType syncDataType, string sendData)
    {
        if (_SelfSyncObject == null)
        {
            return;
        }

        _SelfSyncObject.SyncObject.RPC("OnSendSyncDataOnRPC", new object[] { syncDataType, sendData });
    }

    /// <summary>
    /// Splits on '|', reads field 0 as the handler key and passes all fields, key included, to the
    /// handlers. Non-numeric and negative keys are dropped. A key with no handler throws
    /// KeyNotFoundException inside the try and is only logged, as are exceptions from the handlers.
    /// </summary>
    public void OnPhotonReceiveData(string data)
    {
        string[] param = data.Split(new [] { '|' });
        if(param.Length <= 0)
        {
            return;
        }

        int key = -1;
        try
        {
            key = int.Parse(param[0]);
            if(key <= -1)
            {
                return;
            }
        }
        catch(Exception e)
        {
            PhotonLog(PhotonLogLevel.Exception, e);
            return;
        }

        PhotonLog(PhotonLogLevel.ReceiveData, data);

		try
		{
			this._ReceiveDataCallback[key].Invoke(param);
		}
		catch (Exception e)
		{
			PhotonLog(PhotonLogLevel.Exception, e);
		}
    }

    public void RPC(string methodName, params object[] parameters)
    {
        if (_SelfSyncObject == null)
        {
            return;
        }

        _SelfSyncObject.SyncObject.RPC(methodName, parameters);
    }

    /// <summary>
    /// このメソッドは自動でコールされます。
    /// </summary>
    public void InstantiateByPhotonSyncObject(PhotonSyncObject2 obj, PhotonMessageInfo info)  
    {
        // The creator already filled its own slot in CreateSyncObject, so it returns here. Other
        // clients read {playerId, index} from the instantiation data and mark that slot used and
        // ready. First throws if the player is no longer in Photon's list.
        PhotonView view = null;
        view = info.photonView;

        if (view == null)
        {
            view = obj.GetComponentInChildren<PhotonView>();
            if(view == null)
            {
                throw new NullReferenceException("同期オブジェクトのPhotonViewがありません。 Name:{0}".Replacement(obj.name));
            }
        }

        object[] parameter = view.instantiationData;
        if (parameter == null || parameter.Length < 2 || !(parameter[0] is int) || !(parameter[1] is int))
        {
            PhotonLog(PhotonLogLevel.Error, "同期オブジェクトの生成データが不正です。 Name:" + obj.name);
            return;
        }

        int playerID = (int)parameter[0];
        int index = (int)parameter[1];

        if (playerID == PhotonNetwork.player.ID)
        {
            return;
        }

        if (index < 0 || index >= _SyncObjectList.Count)
        {
            PhotonLog(PhotonLogLevel.Error, "同期オブジェクトのインデックスが範囲外です。 Index:" + index);
            return;
        }

        obj.name = "Player" + index;
        _SyncObjectList[index].SyncObject = obj;
        _SyncObjectList[index].IsUsed = true;
        _SyncObjectList[index].Player = PhotonNetwork.playerList.First(p => p.ID == playerID);
        _SyncObjectList[index].CanSynced = true;
    }

    /// <summary>
    /// Rejects the internal type and null callbacks. Handlers for a key chain as one multicast
    /// delegate. A callback is skipped if an existing one has the same MethodInfo, so the same
    /// method on a different object is not added.
    /// </summary>
    public void SetReceiveDataCallback(PhotonSyncDataType syncDataType, System.Action<string[]> callback)
    {
        if (syncDataType == PhotonSyncDataType.PhotonSyncData)
        {
            PhotonLog(PhotonLogLevel.Error, "受信データの識別ID(0)は内部データの識別IDとして使用しております");
            return;
        }

        if (_ReceiveDataCallback == null || callback == null)
        {
            return;
        }

        int key = (int)syncDataType;

        if (_ReceiveDataCallback.ContainsKey(key))
        {
            foreach (var existCallback in _ReceiveDataCallback[key].GetInvocationList())
            {
                if (existCallback.Method == callback.Method)
                {
                    return;
                }
            }

            _ReceiveDataCallback[key] += callback;
            return;
        }

        _ReceiveDataCallback.Add(key, callback);
    }

    /// <summary>
    /// ホストに指定したプレイヤーを指定
    /// </summary>
    public void SetSwitchHost(int playerId)
    {
        // Takes the first used slot with this player ID; during battle a GameLeft player is
        // skipped. If no slot qualifies, host does not change.
        if (!IsOnline)
        {
            return;
        }

        // ホストになった瞬間にゲーム内にいない。
        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if (_SyncObjectList[index].PlayerId != playerId)
            {
                continue;
            }

			if (BattleProcessController.CheckProcess(BattleProcessStep.BattleMain) || BattleProcessController.CheckProcess(BattleProcessStep.BattlePause))
			{
                var core = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore((uint) index);
                if (core != null && core.CheckChrFlag(ChrDefine.ChrFlag.GameLeft))
                {
                    continue;
                }
            }

            PhotonNetwork.SetMasterClient(_SyncObjectList[index].Player);
            return;
        }
    }

    /// <summary>
    /// Playerの取得
    /// </summary>
    public PhotonPlayer GetPlayer(int index)
    {
        // Returns the slot's player by index, or null past the end or for a slot without a player.
        if (_SyncObjectList == null || _SyncObjectList.Count <= index)
        {
            return null;
        }

        return _SyncObjectList[index].Player;
    }

    /// <summary>
    /// Playerの取得
    /// </summary>
    public PhotonPlayer GetPlayer(string gameuserId)
    {
        // Matches on the player name, which Initialize sets from the game user ID.
        int index = IndexOf(gameuserId);
        return GetPlayer(index);
    }

    /// <summary>
    /// Index of the used slot holding this player's ID, or -1.
    /// </summary>
    public int IndexOf(PhotonPlayer player)
    {
        for (int index = 0; index < _SyncObjectList.Count(); index++)
        {
            if (!_SyncObjectList[index].IsUsed)
            {
                continue;
            }

            if (_SyncObjectList[index].PlayerId == player.ID)
            {
                return index;
            }
        }

        return -1;
    }

    public int IndexOf(int photonId)
    {
        for (int index = 0; index < _SyncObjectList.Count(); index++)
        {
            if (!_SyncObjectList[index].IsUsed)
            {
                continue;
            }

            if (_SyncObjectList[index].PlayerId == photonId)
            {
                return index;
            }
        }

        return -1;
    }

    public int IndexOf(string gameuserId)
    {
        for (int index = 0; index < _SyncObjectList.Count(); index++)
        {
            if (!_SyncObjectList[index].IsUsed)
            {
                continue;
            }

            if (_SyncObjectList[index].Player.name == gameuserId)
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// The argument is used as a slot index. Returns true past the end, for an empty or unused
    /// slot, or when that slot's player is flagged GameLeft.
    /// </summary>
    public bool IsDisconnectPlayer(int playerId)
    {
        if (_SyncObjectList.Count <= playerId)
        {
            return true;
        }

        if (_SyncObjectList[playerId] == null || !_SyncObjectList[playerId].IsUsed)
        {
            return true;
        }
        
        var core = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore((uint)playerId);
        if (core != null && core.CheckChrFlag(ChrDefine.ChrFlag.GameLeft))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True unless a used slot's player has this name.
    /// </summary>
    public bool IsDisconnectPlayer(string nickName)
    {
        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if (_SyncObjectList[index] == null)
            {
                continue;
            }

            if(!_SyncObjectList[index].IsUsed)
            {
                continue;
            }

            if (_SyncObjectList[index].Player.name == nickName)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Broadcasts the two-field RTTSync request. Every receiver answers with its own ping, which
    /// each client stores in that player's slot.
    /// </summary>
    public void RequestPing()
    {
        SendSyncData(PhotonSyncDataType.PhotonSyncData, 2.ToString());
    }

    /// <summary>
    /// Stored ping for a slot, or -1 past the end or without a player; this client's own slot reads
    /// Photon's live ping.
    /// </summary>
    public int GetPing(int index)
    {
        if (_SyncObjectList.Count <= index)
        {
            return -1;
        }

        return _SyncObjectList[index].RTT;
    }

    /// <summary>
    /// Session average of nonzero samples, or 0 before any. CanRetry and Update compare it with
    /// RTTLimit.
    /// </summary>
    public int GetPing()
    {
        return _RTTCount == 0 || _RTTTotal == 0 ? 0 : _RTTTotal / _RTTCount;
    }

    /// <summary>
    /// True once no used slot still reads -1, meaning every other used slot has answered an RTT
    /// request.
    /// </summary>
    public bool IsGotAllRTT()
    {
        for (int index = 0; index < _SyncObjectList.Count; index++)
        {
            if(!_SyncObjectList[index].IsUsed)
            {
                continue;
            }
            if(_SyncObjectList[index].RTT == -1)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Makes the player of the used slot with the lowest ping master client, unless that player
    /// already is. exclusion skips this client's slot, and GameLeft players are skipped during
    /// battle. Returns false without change until IsGotAllRTT. Example: pings 120 (self), 60 and 90
    /// with exclusion true pick the 60 slot. If every slot is skipped, newHostId stays this
    /// client's own ID.
    /// </summary>
    public bool ChangeHostToFastUser(bool exclusion)
    {
        if(!IsGotAllRTT())
        {
            return false;
        }

        int minRTT = int.MaxValue;
        int fastUserId;
        int newHostId = PlayerID;
        for (int i = 0; i < _SyncObjectList.Count(); ++i)
        {
            if(_SyncObjectList[i] == null || !_SyncObjectList[i].IsUsed)
            {
                continue;
            }
            if(exclusion && _SyncObjectList[i].Player.ID == PhotonNetwork.player.ID)
            {
                continue;
            }

			if (BattleProcessController.CheckProcess(BattleProcessStep.BattleMain) || BattleProcessController.CheckProcess(BattleProcessStep.BattlePause))
			{
				var core = SingletonByMonoBehaviour<ObjectPlayer>.Instance.GetPlayerCore((uint) i);
				if (core != null && core.CheckChrFlag(ChrDefine.ChrFlag.GameLeft))
				{
					continue;
				}
			}

			fastUserId = Instance.GetPing(i);
            if (minRTT > fastUserId)
            {
                minRTT = fastUserId;
                newHostId = Instance.GetPlayer(i).ID;
            }
        }

        if (newHostId != PhotonNetwork.masterClient.ID)
        {
            SetSwitchHost(newHostId);
        }

        return true;
    }
    
    /// <summary>
    /// Per-slot state: IsUsed while a player occupies the slot, IsDisConnection after that player
    /// leaves, and sendBufferData for the messages to replay when they return.
    /// </summary>
    [Serializable]
    class SyncObjectContainer
    {
        [SerializeField]
        bool _CanSynced;
        public PhotonSyncObject2 SyncObject;
        PhotonPlayer _Player;
        public bool _IsUsed;
        public bool IsDisConnection;
        [SerializeField]
        int _PlayerId;
        string _BackUpUserName;

        // 接続したユーザー同士の接続確認用。（自分の値は判定に使わない）
        [SerializeField]
        int _RTT = -1;
        public List<string> sendBufferData = new List<string>();
        
        /// <summary>
        /// Keeps _PlayerId in step, 0 for null. The first non-null player's name is stored in
        /// _BackUpUserName and never replaced.
        /// </summary>
        public PhotonPlayer Player
        {
            get
            {
                return _Player;
            }
            set
            {
                _Player = value;
                if (_Player == null)
                {
                    _PlayerId = 0;
                }
                else
                {
                    _PlayerId = _Player.ID;
                }

                if (_Player != null && _BackUpUserName.IsNullOrEmpty())
                {
                    _BackUpUserName = _Player.name;
                }
            }
        }

        public bool CanSynced
        {
            set
            {
                _CanSynced = value;
            }
            get
            {
                return _CanSynced;
            }
        }

        /// <summary>
        /// Returns 0 for an unused slot, so lookups by ID pass over freed slots.
        /// </summary>
        public int PlayerId
        {
            get
            {
                if (!IsUsed)
                {
                    return 0;
                }
                return _PlayerId;
            }
        }

        /// <summary>
        /// Returns -1 with no player, and for this client's own slot Photon's live ping instead of
        /// the stored value.
        /// </summary>
        public int RTT
        {
            get
            {
                if(Player == null)
                {
                    return -1;
                }

                if (PhotonNetwork.player.ID == Player.ID)
                {
                    return PhotonNetwork.GetPing();
                }
                return _RTT;
            }
            set
            {
                _RTT = value;
            }
        }

        /// <summary>
        /// Marking a slot used clears IsDisConnection, which stops SendSyncData buffering for it.
        /// </summary>
        public bool IsUsed
        {
            set
            {
                _IsUsed = value;

                if (_IsUsed)
                {
					this.IsDisConnection = false;
				}
            }
            get
            {
                return _IsUsed;
            }
        }

        public string BackUpUserName { get { return _BackUpUserName; } }
    }
}
