// Stand-in for the Photon networking client (PUN): a room and the options it is created with.
using System.Collections.Generic;

public class RoomOptions
{
	public bool IsVisible = true;
	public bool IsOpen = true;
	public byte MaxPlayers;
}

/// <summary>
/// A room known to this process: its name, options and players.
/// </summary>
public class Room
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal int masterClientId;
	internal int lastActorNumber;
	internal int lastViewNumber;

	internal Room(string roomName, RoomOptions options)
	{
		name = roomName;
		open = options.IsOpen;
		visible = options.IsVisible;
		maxPlayers = options.MaxPlayers;
	}

	public string name { get; internal set; }

	public bool open { get; set; }

	public bool visible { get; set; }

	/// <summary>
	/// 0 means no limit.
	/// </summary>
	public byte maxPlayers { get; set; }

	public int playerCount { get { return players.Count; } }

	internal bool IsFull { get { return maxPlayers != 0 && players.Count >= maxPlayers; } }

	public override string ToString()
	{
		return "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + maxPlayers;
	}
}
