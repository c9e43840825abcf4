using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// フレンド解除: ends the friendship with GameuserId.
/// onError gets a non-zero data_status, or -1 when the call failed.
/// </summary>
public class LoadJsons_FriendRelease : ILoadJsonUserNlib<JsonData_FriendRelease, JsonData>
{
	public string GameuserId;
	public Action<int> onError;

	public override string getMyApiName() { return ApiTarget.Name.FriendRelease.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("target_gameuser_id", GameuserId);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		if (status != 0 && onError != null)
		{
			onError(status);
		}
		base.OnDataStatus(status);
	}

	public override void OnError(object message)
	{
		if (onError != null)
		{
			onError(-1);
		}
		base.OnError(message);
	}
}
