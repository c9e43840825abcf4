/// <summary>
/// 成長補正テーブル. Keyed "rare_growthType_level"; value is in 1/10000 of the span from the
/// base value to the max value.
/// </summary>
[System.Serializable]
public class MstGrowthCoefTable : ISetting
{
	public int value;

	public static ILoadJsonUserDefault<MstGrowthCoefTable> GetInstance()
	{
		return ILoadJsonUserDefault<MstGrowthCoefTable>.GetInstance();
	}
}
