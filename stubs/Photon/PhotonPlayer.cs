// Stand-in for the Photon networking client (PUN): a player in a room.

/// <summary>
/// The local player, or a player of the room that this process holds for another client.
/// </summary>
public class PhotonPlayer
{
	readonly bool _IsLocal;
	string _Name = string.Empty;

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		_IsLocal = isLocal;
		ID = actorID;
		_Name = name ?? string.Empty;
	}

	/// <summary>
	/// Actor number in the room; -1 outside a room.
	/// </summary>
	public int ID { get; internal set; }

	public bool isLocal { get { return _IsLocal; } }

	public string name
	{
		get { return _Name; }
		set { _Name = value ?? string.Empty; }
	}

	public string NickName
	{
		get { return name; }
		set { name = value; }
	}

	public bool isMasterClient
	{
		get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID; }
	}

	public override string ToString()
	{
		return "#" + ID.ToString("00") + " '" + name + "'" + (isMasterClient ? "(master)" : "");
	}
}
