// Stand-in for the Photon client library (ExitGames.Client.Photon): its Hashtable and the connection protocols.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Photon's property table (src/ names it on a using line only).
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
	}

	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1,
		WebSocket = 4,
		WebSocketSecure = 5
	}
}
