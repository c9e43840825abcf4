using System.Collections.Generic;
using LitJson;

/// <summary>
/// 【デバッグ用】Sets the friend status of the users in FriendGameUserId.
/// </summary>
public class LoadJsons_SetDebugFriendData : ILoadJsonUserNlib<JsonData, JsonData>
{
	/// <summary>
	/// Sent as its number.
	/// </summary>
	public enum FriendStatus
	{
		None,
		Frieded,
	}

	/// <summary>
	/// The users' gameuser ids; null sends none.
	/// </summary>
	public string[] FriendGameUserId;
	public FriendStatus Status;

	public override string getMyApiName() { return ApiTarget.Name.SetDebugFriendData.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("friend_gameuser_ids", FriendGameUserId == null ? string.Empty : string.Join("*", FriendGameUserId));
		param.Add("status", (int)Status);
		return param;
	}
}
