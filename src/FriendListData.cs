using System.Collections.Generic;

/// <summary>
/// フレンド一覧. The friends, the sent and received requests and the past matching partners, told
/// apart by each entry's status.
/// </summary>
[System.Serializable]
public class FriendListData : ISetting
{
	public List<FriendData> friendList;
}
