/*
 * Claims the reward of one mission detail and relays the outcome. The post carries mission_info_id
 * and mission_detail_id. On success, onFinish receives this loader and the caller-set reward_name.
 * On a server data status, onDataStatus gets the code before the base handling runs.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public class LoadJsons_ReceiptMissionReward : ILoadJsonUserNlib<JsonData_ReceiptMissionReward , JsonData_ReceiptMissionReward>
{
	public string mission_detail_id;
	public string reward_name;
	public int mission_info_id = 1;
	
	public Action<LoadJsons_ReceiptMissionReward,string> onFinish;
	public Action<int> onDataStatus;

	public enum DataStatus
	{
		received_reward = 280003,
		no_reward = 280004,
	}
	
	public override string getMyApiName ()
	{
		return ApiTarget.Name.GetMissionPrize.ToString();
	}

	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var param = new Dictionary<string, object>();
		param.Add("mission_info_id", mission_info_id);
		param.Add("mission_detail_id", mission_detail_id);
		return param;
	}

	public override void OnLoad ()
	{
		if (onFinish != null)
		{
			onFinish(this , reward_name);
		}
		
		base.OnLoad ();
	}
	
	public override void OnDataStatus (int status)
	{
		if (onDataStatus != null)
		{
			onDataStatus(status);
		}
		base.OnDataStatus (status);
	}
}
