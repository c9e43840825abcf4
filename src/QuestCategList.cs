/// <summary>
/// クエストカテゴリ. type 0 is a map (its index is the map id), a positive type a category of
/// quests of that type.
/// </summary>
[System.Serializable]
public class QuestCategList : ISetting
{
	public int type;
	public string mapId;

	public override string ToString()
	{
		return string.Format("categ:{0} type:{1} (index:{2})", mapId, type, index);
	}
}
