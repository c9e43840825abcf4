using System.Collections.Generic;

/// <summary>
/// マップ一覧のトランザクション, keyed by map id.
/// </summary>
[System.Serializable]
public class QuestCategTrn : ISetting
{
	public string mapId;

	public static Dictionary<string, Dictionary<string, QuestCategList>> cache = new Dictionary<string, Dictionary<string, QuestCategList>>();
}
