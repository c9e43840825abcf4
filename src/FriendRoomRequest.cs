using System.Collections.Generic;

/// <summary>
/// フレンド部屋一覧. The rooms open to the user.
/// </summary>
[System.Serializable]
public class FriendRoomRequest : ISetting
{
	public List<FriendRoomInfo> friendRoomList;
}
