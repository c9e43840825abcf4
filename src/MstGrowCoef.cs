/// <summary>
/// 育成テーブル. Keyed by level; each column is "growType_rare" (fast, normal or slow, then the
/// rarity) and holds the coefficient in 1/10000 of the span from the min to the max value.
/// UtilityGame reads the columns by name.
/// </summary>
[System.Serializable]
public class MstGrowCoef : ISetting
{
	public int fast_10 { get; set; }
	public int fast_20 { get; set; }
	public int fast_30 { get; set; }
	public int fast_40 { get; set; }
	public int fast_50 { get; set; }
	public int normal_10 { get; set; }
	public int normal_20 { get; set; }
	public int normal_30 { get; set; }
	public int normal_40 { get; set; }
	public int normal_50 { get; set; }
	public int slow_10 { get; set; }
	public int slow_20 { get; set; }
	public int slow_30 { get; set; }
	public int slow_40 { get; set; }
	public int slow_50 { get; set; }
}
