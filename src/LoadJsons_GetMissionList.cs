/*
 * Loads mission details for one mission info id, reports them, and announces missions that are
 * newly cleared. Before parsing, each raw entry has present and its count fields normalized.
 * OnLoad first passes the full table to onFinish and then builds the cleared list. That list takes
 * the indices of Cleared entries in the singleton table, filters them through
 * UserProfile.checkClearStateMissionExcept and joins them with newlines. If anything remains, a
 * lobby dialog shows it, and closing the dialog saves the current cleared ids through
 * LoadJsons_OwnerProfile.MissinSaveStore.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.Linq;

public class LoadJsons_GetMissionList : ILoadJsonUserNlib <JsonData_MissionList, MissionDetailData>
{
	public int mission_info_id = 1;
	public Action<Dictionary<string, MissionDetailData>> onFinish;

	public override string getMyApiName ()
	{
		return ApiTarget.Name.GetMissionDetailInfo.ToString();
	}
	
	protected override Dictionary<string, object> getNlibPostParameter ()
	{
		var param = new Dictionary<string, object>();
		param.Add("mission_info_id", mission_info_id);
		return param;
	}
	
	public override void OnLoad ()
	{
		if (onFinish != null)
		{
			onFinish(GetAll(true));
		}

		showMissinUpdateDialog();

		base.OnLoad ();
	}

	protected override void setParamExtension (ref ISetting val)
	{
		base.setParamExtension (ref val);
	}

	protected override void setParamExtensionParseBefore(ref LitJson.JsonData val)
	{
		var data = val;

		// A present equal to the JSON null marker becomes a real null, so it parses as absent
		// rather than as text.
		if (data["present"].ToString() == LoaderSetting_Method.JSON_NULL_PARAM)
		{
			data["present"] = null;
		}

		var _cnt = 0;
		// TryParse writes 0 on failure, so an unparsable clearCount becomes 0. SetJsonType then
		// makes the value parse as a number.
		int.TryParse(data["clearCount"].ToString(), out _cnt);
		
		data["clearCount"] = _cnt;
		data["clearCount"].SetJsonType(JsonType.Int);
		
		int.TryParse(data["needClearCount"].ToString(), out _cnt);
		// Zero, negative or unparsable values are raised to 1, so "0" becomes 1 and "5" stays 5.
		// The count is never below 1.
		data["needClearCount"] = _cnt <= 0 ? 1 : _cnt;
		data["needClearCount"].SetJsonType(JsonType.Int);
		
		val = data;
	}

	/// <summary>
	/// クリア状態
	/// </summary>
	/// <returns>The clear state mission string.</returns>
	string getClearStateMissionString()
	{
		return string.Join("\n", clearStateMissionList.ToArray() );

	}

	List<string> clearStateMissionList
	{
		get{
			var ids = clearStateMissionIds;
			if (ids == null)
			{
				return new List<string>();
			}
			return UserProfile.checkClearStateMissionExcept(ids);
		}
	}

	int[] clearStateMissionIds
	{
		get{
			// Yields null when GetInstance gives no usable instance. int.Parse throws if a cleared
			// entry's index is not numeric.
			return ILoadJsonUserNlib<JsonData_MissionList, MissionDetailData>.GetInstance()
				? ILoadJsonUserNlib<JsonData_MissionList, MissionDetailData>.GetInstance().GetAll().Where(c =>c.Value.status == MissionDetailData.MissionStatus.Cleared).Select(c => int.Parse(c.Value.index)).ToArray()
					: null;
		}
	}

	public void showMissinUpdateDialog()
	{
		var _message = getClearStateMissionString();
		
		if (!string.IsNullOrEmpty(_message))
		{
			DialogController.Show(LocationEntityBase<Lobby>.getInstance().transform, "LoadJsons_GetMissionList.OnLoad.OnMission",delegate {
				#region ラストに必ず保存してオワリ
				SaveData_Mission saveData = new SaveData_Mission();
				// The ids are read again when the dialog closes, not captured when it opens.
				saveData.clearStateMissionIds = clearStateMissionIds;
				LoadJsons_OwnerProfile.MissinSaveStore(saveData);
				#endregion
			}, new object[] { _message });
		}
	}
}
