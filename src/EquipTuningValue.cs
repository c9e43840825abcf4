/// <summary>
/// 武器調整値の参照テーブル. Keyed "kind_rare"; each coefficient is the percent a tuning point
/// adds to that status.
/// </summary>
[System.Serializable]
public class EquipTuningValue : ISetting
{
	public float AttackSoldierCoef;
	public float AttackTelmerioCoef;
	public float AttackBaseCoef;
	public float EnergyCostCoef;
	public float HitPointCoef;
	public float EnergyCoef;
	public float DefenceCoef;
	public float SpeedCoef;
	public float EnergyRecoverCoef;
	public float LifeTimeCoef;

	public static ILoadJsonUserDefault<EquipTuningValue> GetInstance()
	{
		return ILoadJsonUserDefault<EquipTuningValue>.GetInstance();
	}
}
