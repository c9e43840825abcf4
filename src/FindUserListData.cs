using System.Collections.Generic;

/// <summary>
/// ユーザー検索結果. The users found by a search.
/// </summary>
[System.Serializable]
public class FindUserListData : ISetting
{
	public List<FriendData> searchUserList;
}
