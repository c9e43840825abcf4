// Stand-in for the Photon networking client (PUN): a room and the options it is created with.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomOptions
{
	public bool IsVisible = true;
	public bool IsOpen = true;
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
}

/// <summary>
/// A room known to this process: its name, options, players and custom properties.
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
		customProperties = new Hashtable();
		if (options.CustomRoomProperties != null)
			PhotonNetwork.MergeProperties(customProperties, options.CustomRoomProperties);
	}

	public string name { get; internal set; }

	public bool open { get; set; }

	public bool visible { get; set; }

	/// <summary>
	/// 0 means no limit.
	/// </summary>
	public byte maxPlayers { get; set; }

	public int playerCount { get { return players.Count; } }

	public Hashtable customProperties { get; internal set; }

	internal bool IsFull { get { return maxPlayers != 0 && players.Count >= maxPlayers; } }

	/// <summary>
	/// Merges the given properties (a null value removes the key) and raises
	/// OnPhotonCustomRoomPropertiesChanged on the next frame.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
		if (PhotonNetwork.room != this) return;
		Hashtable changed = new Hashtable();
		foreach (var pair in propertiesToSet) changed[pair.Key] = pair.Value;
		PhotonNetwork.SendCallbackLater("OnPhotonCustomRoomPropertiesChanged", changed);
	}

	public override string ToString()
	{
		return "Room: '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + maxPlayers;
	}
}
