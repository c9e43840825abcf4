using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 称号変更: makes title_id the player's title. Once accepted (data_status 0) the profile takes it
/// and onFinish runs.
/// </summary>
public class LoadJsons_ChangeUserTitle : ILoadJsonUserNlib<JsonData, JsonData>
{
	public int title_id;
	public Action onFinish;
	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.ChangeUserTitle.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("title_id", title_id);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}

	public override void OnLoad()
	{
		if (data_status == 0)
		{
			ParameterUserProfile.OwnerProfile.titleId = title_id;
			if (onFinish != null)
			{
				onFinish();
			}
		}
		base.OnLoad();
	}
}
