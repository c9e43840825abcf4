// Stand-in for the Photon client library (ExitGames.Client.Photon): its Hashtable and the connection protocols.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	/// <summary>
	/// Photon's property table: a dictionary that answers null for a missing key.
	/// </summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}

	public enum ConnectionProtocol : byte
	{
		Udp = 0,
		Tcp = 1,
		WebSocket = 4,
		WebSocketSecure = 5
	}
}
