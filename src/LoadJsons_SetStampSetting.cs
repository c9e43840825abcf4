using System.Collections.Generic;
using LitJson;

/// <summary>
/// ゲーム内のスタンプ使用可能設定変更: sets the stamps of the slots (stamp_setting, the stamp ids
/// comma separated, as the profile's stampSetting). Once accepted (data_status 0) the profile takes it.
/// </summary>
public class LoadJsons_SetStampSetting : ILoadJsonUserNlib<JsonData, JsonData>
{
	public string stamp_setting;
	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.SetStampSetting.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("stamp_setting", stamp_setting);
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
			ParameterUserProfile.OwnerProfile.stampSetting = stamp_setting;
		}
		base.OnLoad();
	}
}
