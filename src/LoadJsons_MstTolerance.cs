/// <summary>
/// Default loader for tolerance entries; it also exposes a shared DamageToleranceValue of 10.
/// </summary>
public class LoadJsons_MstTolerance : ILoadJsonUserDefault<MstTolerance>
{
	/// <summary>
	/// ダメージ耐性テーブルの値
	/// </summary>
	public static readonly int DamageToleranceValue = 10;
}

public class MstTolerance : ISetting
{
	public int target;
	public int targetId;
	public int addingProcess;
	public float value;
}
