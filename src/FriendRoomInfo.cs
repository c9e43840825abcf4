/// <summary>
/// One friend room of the room list: its ids, how many users it takes and has, whether it needs
/// a password (1) and its owner.
/// </summary>
[System.Serializable]
public class FriendRoomInfo
{
	public string roomId;
	public int teamId;
	public int maxUsers;
	public int joinUsers;
	public int needPassword;
	public FriendRoomUserData userData;
}
