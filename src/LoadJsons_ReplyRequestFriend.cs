using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// フレンド申請返答: answers GameuserId's request.
/// onError gets a non-zero data_status, or -1 when the call failed.
/// </summary>
public class LoadJsons_ReplyRequestFriend : ILoadJsonUserNlib<JsonData_ReplyRequestFriend, JsonData>
{
	public string GameuserId;
	/// <summary>
	/// 1 approves, 0 rejects.
	/// </summary>
	public int Consent;
	public Action<int> onError;

	public override string getMyApiName() { return ApiTarget.Name.ReplyRequestFriend.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("target_gameuser_id", GameuserId);
		param.Add("consent", Consent);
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
