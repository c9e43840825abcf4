/*
 * Requests the limited-mission data for one mission info id and keeps the parsed result. The post
 * sends mission_info_id, which defaults to 1. When the base loader hands back the parsed setting,
 * setParamExtension stores it in mGetLimitMission and then passes it on. GetLimitMission turns its
 * entries into a newline-joined list of mission contents, each resolved through mst.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Linq;

/// <summary>
/// リミットミッション取得
/// </summary>
public class LoadJsons_GetLimitMission : ILoadJsonUserNlib <JsonData_GetLimitMission, GetLimitMission> {

	public int mission_info_id = 1;
	public GetLimitMission mGetLimitMission;

	public override string getMyApiName ()
	{
		return ApiTarget.Name.GetLimitMission.ToString();
	}
	
	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var param = new Dictionary<string, object>();
		param.Add("mission_info_id", mission_info_id);
		return param;
	}

	protected override void setParamExtension (ref ISetting val)
	{
		// The as-cast leaves mGetLimitMission null when the parsed value is not a GetLimitMission.
		mGetLimitMission = val as GetLimitMission;
		base.setParamExtension (ref val);
	}
}

public class JsonData_GetLimitMission  : JsonData {}

/// <summary>
/// リミットミッションデータ
/// </summary>
[System.Serializable]
public class GetLimitMission : ISetting {
	public LimitMission[] limitMissionData;

	public string getMissionNameString()
	{
		if (limitMissionData == null)
		{
			return string.Empty;
		}
		// A null array gives an empty string; two entries whose contents are A and B give
		// "○A\n○B".
		return string.Join("\n", limitMissionData.Select(c => "○"+c.mst.content).ToArray());
	}
}

/// <summary>
/// リミットミッション中身
/// </summary>
[System.Serializable]
public class LimitMission : ISetting {
	public string date_id;
	public MyDateTime limitdate;
	public int id;
	
	public MissionDetail mst{
		get{
			// When the id is not in the MissionDetail table, a placeholder is built with the id as
			// index and reward "...未設定", and no content is set here.
			if (ILoadJsonUserDefault<MissionDetail>.GetInstance().GetAll().ContainsKey(id.ToString()))
			{
				return ILoadJsonUserDefault<MissionDetail>.GetInstance().Get(id.ToString());
			}
			else
			{
				var mission = new MissionDetail();
				mission.index = id.ToString();
				mission.reward = "...未設定";
				return mission;
			}
		}
	}
}
