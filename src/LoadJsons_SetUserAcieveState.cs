/*
 * Posts an achieve_state string to the server without visible loading. Load adds the JSON type to
 * the hidden-loading list once, then runs the base load, and the loading dialog is turned off. On
 * error it only logs a warning and marks itself loaded, so anything waiting on it continues.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// 実績・達成条件 非表示
/// </summary>
public class LoadJsons_SetUserAcieveState : ILoadJsonUserNlib<JsonData_SetUserAcieveState , JsonData_SetUserAcieveState> {

	public string achieve_state;

	public override void Load()
	{
		if (!ILoadStreamingAssets.HiddenLoadingList.Contains(typeof(JsonData_SetUserAcieveState)))
		{
			ILoadStreamingAssets.HiddenLoadingList.Add(typeof(JsonData_SetUserAcieveState));
		}
		base.Load ();
	}
	
	public override string getMyApiName()
	{
		return ApiTarget.Name.SetUserAcieveState.ToString();
	}
	
	protected override bool isLoadingDialogView ()
	{
		return false;
	}
	
	public override void OnError (object message)
	{
		Debug.LogWarning ("OnError...\n{0}", message);
		setLoaded (true);
	}
	
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		var param = new Dictionary<string, object>();
		param.Add("achieve_state", achieve_state);
		return param;
	}
}
