using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// マッチング確認: whether a friend waits in a room for the player (reply field "friendMatch").
/// OnLoaded runs once the answer is in.
/// </summary>
public class LoadJsons_CheckFriendMatch : ILoadJsonUserNlib<JsonData, JsonData>
{
	public bool FriendMatch;
	public Action OnLoaded;

	public override string getMyApiName() { return ApiTarget.Name.CheckFriendMatch.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		return new Dictionary<string, object>();
	}

	protected override void setParamExtensionParseBefore(ref JsonData val)
	{
		FriendMatch = val.IsObject && val.ContainsKey("friendMatch") && val["friendMatch"] != null && (bool)val["friendMatch"];
	}

	public override void OnLoad()
	{
		base.OnLoad();
		if (OnLoaded != null)
		{
			OnLoaded();
		}
	}
}
