/*
 * Requests a new connect code for the user in user_uid_str. The response record carries the uid,
 * the code and its expiration, and the server status is kept in the instance field data_status,
 * which starts at 0.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LoadJsons_ConnectCodeStart : ILoadJsonUserNlib<JsonData_ConnectCodeStart , ConnectCodeStart >
{
	// APIで返ってくるサーバ側の戻り値定義
	public enum DataStatus
	{
		success = 0, // 成功
		user_data_not_found	= 1300001, // ユーザデータ認証エラー
	}

	public string user_uid_str;

	public int data_status = 0;

	public LoadJsons_ConnectCodeStart()
	{

	}

	public override string getMyApiName() { return ApiTarget.Name.CreateConnectCode.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// Posted as given, with no trimming.
		param.Add("user_uid", user_uid_str);
		
		return param;
	}
	
	public override void OnDataStatus(int status)
	{
		data_status = status;
	}
}

public class JsonData_ConnectCodeStart : LitJson.JsonData
{
}

[System.Serializable]
public class ConnectCodeStart : ISetting
{
	public string uid { get; set; }
	public string code { get; set; }
	public MyDateTime expiration { get; set; }
}
