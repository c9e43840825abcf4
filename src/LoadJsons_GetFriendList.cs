using System.Collections.Generic;

/// <summary>
/// フレンドリスト情報取得: the friends, the requests and the past matching partners, in one row.
/// </summary>
public class LoadJsons_GetFriendList : ILoadJsonUserNlib<JsonData_FriendList, FriendListData>
{
	/// <summary>
	/// Each user's relation to the player, sent as its number.
	/// </summary>
	public enum FriendStatus
	{
		None,
		Friend,
		ApplicationProgress,
		Applied,
		PastMatching,
	}

	public override string getMyApiName() { return ApiTarget.Name.GetFriendList.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		return new Dictionary<string, object>();
	}
}
