/*
 * Default loader for league rank entries: points needed, name, emblem, animation trigger and icon.
 */
using UnityEngine;
using LitJson;

public class LoadJsons_LeagueRankInfo : ILoadJsonUserDefault<LeagueRankInfo>
{
}
#region verData

public class LeagueRankInfo : ISetting
{
	public int needLeaguePoint;
	public string name;
	public string embleName;
	public string animeTrigger;
	public string iconImage;
}

#endregion verData
