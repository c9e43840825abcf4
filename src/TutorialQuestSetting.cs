using System;

/// <summary>
/// チュートリアル戦闘の設定. Keyed by the training id: the machines used and their weapon sets
/// (comma lists paired by position), the generals of each side, the repair kits given and
/// whether the map view is skipped ("true" or "false").
/// </summary>
[Serializable]
public class TutorialQuestSetting : ISetting
{
	public string usezoidsIDs;
	public string useweaponsetIDs;
	public string use_republic_general;
	public string use_empire_general;
	public int repairkit_cnt;
	public string skip_mapview;
}
