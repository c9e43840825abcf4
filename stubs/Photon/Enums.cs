// Stand-in for the Photon networking client (PUN): client states, disconnect causes, RPC targets and lobbies.

/// <summary>
/// Where the client is on its way to and from a room.
/// </summary>
public enum ClientState
{
	PeerCreated,
	ConnectingToMasterserver,
	ConnectedToMaster,
	Joining,
	Joined,
	Leaving,
	DisconnectingFromMasterserver,
	Disconnecting,
	Disconnected
}

/// <summary>
/// Why a connection ended or could not be made; the values are Photon's status codes.
/// </summary>
public enum DisconnectCause
{
	SecurityExceptionOnConnect = 1022,
	ExceptionOnConnect = 1023,
	Exception = 1026,
	InternalReceiveException = 1039,
	DisconnectByClientTimeout = 1040,
	DisconnectByServerTimeout = 1041,
	DisconnectByServerUserLimit = 1042,
	DisconnectByServerLogic = 1043
}

/// <summary>
/// Who runs an RPC.
/// </summary>
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}
