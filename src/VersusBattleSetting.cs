/// <summary>
/// 対戦設定. The damage rates of the versus battle: bases take at least MinimumBaseDamageRage of a
/// hit, raised by DamageRateOfUpByNumberOfBase for each own sub base missing; a master base takes
/// full damage once the elapsed share of the time limit reaches RatioOfTimeMaxDamage.
/// </summary>
[System.Serializable]
public class VersusBattleSetting : ISetting
{
	public float MinimumBaseDamageRage;
	public float DamageRateOfUpByNumberOfBase;
	public float RatioOfTimeMaxDamage;
}
