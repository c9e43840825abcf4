/// <summary>
/// 武器強化レシピ. Keyed "rare_level"; exp is the cumulative exp to reach that level.
/// </summary>
[System.Serializable]
public class MstEquipBuildUp : ISetting
{
	public int exp;
}
