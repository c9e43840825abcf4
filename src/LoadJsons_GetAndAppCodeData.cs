/*
 * Fetches the current connect code data with an empty parameter set. The record holds the user
 * uid, the code and its expiration, and the raw server status is stored in dataStatus, where
 * 2100033 means no code data exists.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[locationUses(typeof(Account))]
public class LoadJsons_GetAndAppCodeData : ILoadJsonUserNlib<JsonData_GetAndAppCodeData , GetAndAppCodeData >
{
	// APIで返ってくるサーバ側の戻り値定義
	public enum DataStatus
	{
		andapp_no_code_data		= 2100033, // 接続コード情報が存在しない
	}

	public int dataStatus;

	public override string getMyApiName() { return ApiTarget.Name.GetAndAppCodeData.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param =  new Dictionary<string, object>();
		return param;
	}

	public override void OnDataStatus(int status)
	{
		dataStatus = status;
	}
}

public class JsonData_GetAndAppCodeData : LitJson.JsonData
{
}

[System.Serializable]
public class GetAndAppCodeData : ISetting
{
	public string userUid { get; set; }
	public string code { get; set; }
	public MyDateTime expiration { get; set; }
}
