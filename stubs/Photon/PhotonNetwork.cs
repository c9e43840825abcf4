// Stand-in for the Photon networking client (PUN): PhotonNetwork, a client whose server is this process.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The game's Photon servers are not part of this build. Connecting, rooms, players, properties,
/// instantiation and RPCs are kept in this process: a room created here is known here only, and
/// the other players of a room are those a test adds with AddRemotePlayer. State changes take
/// effect in the call; the callbacks (OnConnectedToMaster, OnJoinedRoom, ...) reach every active
/// MonoBehaviour's GameObject by SendMessage on a following frame.
/// </summary>
public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);

	// Photon's operation result codes that the failed callbacks carry
	const short GameIdAlreadyExists = 32766;
	const short GameFull = 32765;
	const short GameClosed = 32764;
	const short NoRandomMatchFound = 32760;
	const short GameDoesNotExist = 32758;

	// View numbers per player: view IDs are ownerId * MaxViewIds + number
	const int MaxViewIds = 1000;

	static readonly Dictionary<string, Room> _Rooms = new Dictionary<string, Room>();
	static readonly PhotonPlayer _LocalPlayer = new PhotonPlayer(true, -1, string.Empty);
	static readonly NetworkingPeer _Peer = new NetworkingPeer();
	static ClientState _State = ClientState.PeerCreated;
	static Room _Room;

	public static EventCallback OnEventCall;

	/// <summary>
	/// Prefabs by name that Instantiate uses before it looks in Resources. Like assets they may be
	/// kept inactive: Instantiate activates the copy once its views are set up.
	/// </summary>
	public static Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

	public static float BackgroundTimeout = 60.0f;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static bool offlineMode;

	public static NetworkingPeer networkingPeer { get { return _Peer; } }

	public static ClientState connectionStateDetailed { get { return _State; } }

	public static bool connected
	{
		get
		{
			switch (_State)
			{
				case ClientState.ConnectedToMaster:
				case ClientState.Joining:
				case ClientState.Joined:
				case ClientState.Leaving:
					return true;
			}
			return false;
		}
	}

	public static bool inRoom { get { return _Room != null && _State == ClientState.Joined; } }

	public static Room room { get { return inRoom ? _Room : null; } }

	public static int countOfRooms { get { return _Rooms.Count; } }

	public static PhotonPlayer player { get { return _LocalPlayer; } }

	public static string playerName
	{
		get { return _LocalPlayer.name; }
		set { _LocalPlayer.name = value; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return room != null ? room.players.ToArray() : new[] { _LocalPlayer }; }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get
		{
			if (room == null) return new PhotonPlayer[0];
			return room.players.FindAll(p => p != _LocalPlayer).ToArray();
		}
	}

	public static PhotonPlayer masterClient
	{
		get { return room != null ? GetPlayer(room.masterClientId) : null; }
	}

	public static bool isMasterClient
	{
		get { return room != null && room.masterClientId == _LocalPlayer.ID; }
	}

	/// <summary>
	/// The round trip time in milliseconds: 0, as nothing goes over a wire.
	/// </summary>
	public static int GetPing()
	{
		return 0;
	}

	public static bool SwitchToProtocol(ConnectionProtocol protocol)
	{
		return true;
	}

	/// <summary>
	/// Connects to the master server: OnConnectedToPhoton and OnConnectedToMaster follow.
	/// </summary>
	public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion)
	{
		if (_State != ClientState.PeerCreated && _State != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectToMaster() failed. Can only connect while disconnected. Current state: " + _State);
			return false;
		}
		_State = ClientState.ConnectingToMasterserver;
		Later(() =>
		{
			if (_State != ClientState.ConnectingToMasterserver) return;
			_State = ClientState.ConnectedToMaster;
			SendCallback("OnConnectedToPhoton", null);
			SendCallback("OnConnectedToMaster", null);
		});
		return true;
	}

	/// <summary>
	/// Ends the connection and with it the room the client is in; OnDisconnectedFromPhoton follows.
	/// </summary>
	public static void Disconnect()
	{
		if (_State == ClientState.PeerCreated || _State == ClientState.Disconnected || _State == ClientState.Disconnecting) return;
		_State = ClientState.Disconnecting;
		LeaveCurrentRoom();
		Later(() =>
		{
			_State = ClientState.Disconnected;
			SendCallback("OnDisconnectedFromPhoton", null);
		});
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanJoinOrCreate("CreateRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
		_State = ClientState.Joining;
		Later(() =>
		{
			// a disconnect in between cancels the operation
			if (_State != ClientState.Joining) return;
			if (_Rooms.ContainsKey(roomName))
			{
				FailJoin("OnPhotonCreateRoomFailed", GameIdAlreadyExists, "A game with the specified id already exist.");
				return;
			}
			CreateAndEnter(roomName, roomOptions);
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!CanJoinOrCreate("JoinRoom")) return false;
		_State = ClientState.Joining;
		Later(() =>
		{
			// a disconnect in between cancels the operation
			if (_State != ClientState.Joining) return;
			Room target;
			if (!_Rooms.TryGetValue(roomName ?? string.Empty, out target))
			{
				FailJoin("OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
				return;
			}
			if (!target.open)
			{
				FailJoin("OnPhotonJoinRoomFailed", GameClosed, "Game closed");
				return;
			}
			if (target.IsFull)
			{
				FailJoin("OnPhotonJoinRoomFailed", GameFull, "Game full");
				return;
			}
			Enter(target);
			SendCallback("OnJoinedRoom", null);
		});
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!CanJoinOrCreate("JoinOrCreateRoom")) return false;
		_State = ClientState.Joining;
		Later(() =>
		{
			// a disconnect in between cancels the operation
			if (_State != ClientState.Joining) return;
			Room target;
			if (!_Rooms.TryGetValue(roomName, out target))
			{
				CreateAndEnter(roomName, roomOptions);
				return;
			}
			if (!target.open || target.IsFull)
			{
				FailJoin("OnPhotonJoinRoomFailed", target.open ? GameFull : GameClosed, target.open ? "Game full" : "Game closed");
				return;
			}
			Enter(target);
			SendCallback("OnJoinedRoom", null);
		});
		return true;
	}

	/// <summary>
	/// Joins any visible, open room of this process that has space.
	/// </summary>
	public static bool JoinRandomRoom()
	{
		if (!CanJoinOrCreate("JoinRandomRoom")) return false;
		_State = ClientState.Joining;
		Later(() =>
		{
			// a disconnect in between cancels the operation
			if (_State != ClientState.Joining) return;
			foreach (Room candidate in _Rooms.Values)
			{
				if (!candidate.visible || !candidate.open || candidate.IsFull) continue;
				Enter(candidate);
				SendCallback("OnJoinedRoom", null);
				return;
			}
			FailJoin("OnPhotonRandomJoinFailed", NoRandomMatchFound, "No match found");
		});
		return true;
	}

	/// <summary>
	/// Leaves the room: OnLeftRoom follows, then OnConnectedToMaster once back on the master server.
	/// </summary>
	public static bool LeaveRoom()
	{
		if (_Room == null)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() was called while not in a room.");
			return false;
		}
		_State = ClientState.Leaving;
		LeaveCurrentRoom();
		Later(() =>
		{
			if (_State != ClientState.Leaving) return;
			_State = ClientState.ConnectedToMaster;
			SendCallback("OnLeftRoom", null);
			SendCallback("OnConnectedToMaster", null);
		});
		return true;
	}

	/// <summary>
	/// Any client of the room may ask for another master client; OnMasterClientSwitched follows.
	/// </summary>
	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (room == null || masterClientPlayer == null || !room.players.Contains(masterClientPlayer)) return false;
		SwitchMaster(room, masterClientPlayer);
		return true;
	}

	/// <summary>
	/// Creates the prefab (from PrefabCache or Resources) as a networked object of the local player.
	/// Null when not in a room, when there is no such prefab, or when it has no PhotonView.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return InstantiateFor(_LocalPlayer, prefabName, position, rotation, group, data);
	}

	/// <summary>
	/// Creates the prefab as the networked object of the given player of the room, as that
	/// player's own Instantiate would on this machine (for tests that play the other clients).
	/// </summary>
	public static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (room == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + _State);
			return null;
		}
		GameObject prefab;
		if (!PrefabCache.TryGetValue(prefabName, out prefab))
			prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		if (prefab.GetComponentsInChildren<PhotonView>(true).Length == 0)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
		foreach (PhotonView view in views)
		{
			view.ownerId = owner.ID;
			view.viewID = owner.ID * MaxViewIds + (++room.lastViewNumber);
			view.instantiationData = data;
		}
		go.SetActive(true);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, views[0]), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static PhotonPlayer GetPlayer(int playerId)
	{
		if (room == null) return _LocalPlayer.ID == playerId ? _LocalPlayer : null;
		return room.players.Find(p => p.ID == playerId);
	}

	// Hooks for tests that play the server and the other clients ----------------------------

	/// <summary>
	/// Adds a player of another client to the current room; OnPhotonPlayerConnected follows.
	/// </summary>
	public static PhotonPlayer AddRemotePlayer(string name)
	{
		if (room == null || room.IsFull) return null;
		PhotonPlayer other = new PhotonPlayer(false, ++room.lastActorNumber, name);
		room.players.Add(other);
		SendCallbackLater("OnPhotonPlayerConnected", other);
		return other;
	}

	/// <summary>
	/// Takes a player of another client out of the current room; OnPhotonPlayerDisconnected
	/// follows, and OnMasterClientSwitched when that player was the master client.
	/// </summary>
	public static void RemoveRemotePlayer(PhotonPlayer other)
	{
		if (room == null || other == null || other.isLocal || !room.players.Remove(other)) return;
		SendCallbackLater("OnPhotonPlayerDisconnected", other);
		if (room.masterClientId == other.ID)
			SwitchMaster(room, LowestActor(room));
	}

	/// <summary>
	/// Opens a room held by another client of this process, with these players of other clients
	/// (the first is its master client), so that JoinRoom and JoinRandomRoom can find it.
	/// </summary>
	public static Room HostRemoteRoom(string roomName, RoomOptions roomOptions, params string[] playerNames)
	{
		Room hosted = new Room(roomName, roomOptions);
		foreach (string playerName in playerNames)
			hosted.players.Add(new PhotonPlayer(false, ++hosted.lastActorNumber, playerName));
		hosted.masterClientId = hosted.players.Count > 0 ? hosted.players[0].ID : 0;
		_Rooms[roomName] = hosted;
		return hosted;
	}

	/// <summary>
	/// The connection drops as if the network or server failed: the room is gone,
	/// OnConnectionFail(cause) then OnDisconnectedFromPhoton follow.
	/// </summary>
	public static void LoseConnection(DisconnectCause cause)
	{
		if (_State == ClientState.PeerCreated || _State == ClientState.Disconnected) return;
		_State = ClientState.Disconnected;
		LeaveCurrentRoom();
		Later(() =>
		{
			SendCallback("OnConnectionFail", cause);
			SendCallback("OnDisconnectedFromPhoton", null);
		});
	}

	// Inner workings ----------------------------------------------------------------------------

	static bool CanJoinOrCreate(string operation)
	{
		if (_State == ClientState.ConnectedToMaster) return true;
		Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster. State: " + _State);
		return false;
	}

	static void FailJoin(string callback, short code, string message)
	{
		_State = ClientState.ConnectedToMaster;
		SendCallback(callback, new object[] { code, message });
	}

	static void CreateAndEnter(string roomName, RoomOptions roomOptions)
	{
		Room created = new Room(roomName, roomOptions ?? new RoomOptions());
		_Rooms[roomName] = created;
		Enter(created);
		created.masterClientId = _LocalPlayer.ID;
		SendCallback("OnCreatedRoom", null);
		SendCallback("OnJoinedRoom", null);
	}

	static void Enter(Room target)
	{
		_LocalPlayer.ID = ++target.lastActorNumber;
		target.players.Add(_LocalPlayer);
		_Room = target;
		_State = ClientState.Joined;
	}

	// The local player leaves the room at once; an empty room is gone.
	static void LeaveCurrentRoom()
	{
		if (_Room == null) return;
		Room left = _Room;
		_Room = null;
		left.players.Remove(_LocalPlayer);
		_LocalPlayer.ID = -1;
		if (left.players.Count == 0)
			_Rooms.Remove(left.name);
		else if (!left.players.Exists(p => p.ID == left.masterClientId))
			left.masterClientId = LowestActor(left).ID;
	}

	static PhotonPlayer LowestActor(Room target)
	{
		PhotonPlayer lowest = null;
		foreach (PhotonPlayer p in target.players)
			if (lowest == null || p.ID < lowest.ID) lowest = p;
		return lowest;
	}

	static void SwitchMaster(Room target, PhotonPlayer newMaster)
	{
		if (newMaster == null) return;
		target.masterClientId = newMaster.ID;
		SendCallbackLater("OnMasterClientSwitched", newMaster);
	}

	internal static void SendCallbackLater(string methodName, object value)
	{
		Later(() => SendCallback(methodName, value));
	}

	// Sends the callback to the GameObject of every active MonoBehaviour.
	static void SendCallback(string methodName, object value)
	{
		HashSet<GameObject> receivers = new HashSet<GameObject>();
		foreach (UnityEngine.MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			receivers.Add(behaviour.gameObject);
		foreach (GameObject receiver in receivers)
		{
			if (receiver == null) continue;
			if (value == null) receiver.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			else receiver.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	static void Later(Action action)
	{
		PhotonHandler.Queue(action);
	}

	// Called by the handler at the serialization rate: owned views with observed components write their state.
	internal static void RunViewUpdate()
	{
		if (room == null || room.players.Count <= 1) return;
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (view.isMine && view.ObservedComponents.Count > 0)
				view.Serialize();
		}
	}
}

/// <summary>
/// The traffic counters that a debug window shows; nothing goes over a wire here.
/// </summary>
public class NetworkingPeer
{
	public bool TrafficStatsEnabled;
	public TrafficStats TrafficStatsIncoming = new TrafficStats();
	public TrafficStats TrafficStatsOutgoing = new TrafficStats();
}

public class TrafficStats
{
	public int TotalPacketBytes;
	public int TotalCommandBytes;
}

/// <summary>
/// The hidden object that runs the network callbacks on the frames after the calls that cause
/// them, and the serialization of observed views.
/// </summary>
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
	static PhotonHandler _Instance;
	static readonly Queue<Action> _Pending = new Queue<Action>();
	float _NextSerialize;

	internal static void Queue(Action action)
	{
		_Pending.Enqueue(action);
		if (_Instance != null) return;
		GameObject go = new GameObject("PhotonMono");
		go.hideFlags = HideFlags.HideInHierarchy;
		UnityEngine.Object.DontDestroyOnLoad(go);
		_Instance = go.AddComponent<PhotonHandler>();
	}

	void Update()
	{
		// Only what was queued before this frame runs now; what these queue runs on the next one.
		for (int count = _Pending.Count; count > 0; count--)
			_Pending.Dequeue()();

		if (Time.unscaledTime >= _NextSerialize)
		{
			_NextSerialize = Time.unscaledTime + 1.0f / Mathf.Max(1, PhotonNetwork.sendRateOnSerialize);
			PhotonNetwork.RunViewUpdate();
		}
	}
}
