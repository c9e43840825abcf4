/// <summary>
/// 覇王強化レシピ. Keyed "rare_level"; exp is the cumulative exp to reach that level.
/// </summary>
[System.Serializable]
public class MstBuildUp : ISetting
{
	public int exp;
}
