/*
 * Loads matching-room settings under the literal API name "MatchingRoomSetting" and not through
 * ApiTarget.
 */
using UnityEngine;
using LitJson;
using System;

public class LoadJsons_MatchingRoomSetting : ILoadJsonUserDefault<MatchingRoomSetting>
{
	public override string getMyApiName ()
	{
		return "MatchingRoomSetting";
	}

	public override void OnLoad ()
	{
		var settings = GetAll();

		base.OnLoad ();
	}
}
[System.Serializable]
public class MatchingRoomSetting : ISetting
{
	private string[] _StampIds;
	public string[] StampIds
	{
		get
		{
			return _StampIds;
		}
	}
	/// <summary>
	/// Splits a comma-separated list, so "1,5,9" becomes {"1","5","9"}. StampIds stays null until
	/// this setter runs.
	/// </summary>
	public string stampIds { set { _StampIds = value.Split(','); } }
	public int matchingTimeout;
	public int showStampTime;
	public int matchedWaitTime;
	public int notEnemiesWaitTime;
	public int RTT;
}
