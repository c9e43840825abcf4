/// <summary>
/// プレイヤーレベルマスター. Keyed by the player level: the exp to the next level, the highest level
/// a machine may reach and the most repair items that may be carried at this level.
/// </summary>
[System.Serializable]
public class MstPlayerLevel : ISetting
{
	public int needExp;
	public int maxLevelCap;
	public int maxRepairItem;
}
