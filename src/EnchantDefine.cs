/// <summary>
/// Groups six enums for an enchant: passive or active, status or abnormality effect, which status,
/// which abnormality, the target and the invocation condition. Each enum starts at 0, and later
/// values follow in declaration order.
/// </summary>
public static class EnchantDefine
{

	public enum EnchantType
	{
		Passive = 0,
		Active,
	}

	public enum EfficacyKind
	{
		Status = 0,
		Abnormality,
	}

	public enum StatusKind
	{
		HitPoint = 0,
		Energy,
		Attack,
		Defense,
		Speed,
		Recovery,
		SearchRadUnit,
		TelmerioDamage,
		BaseDamage,
		SoldierDamage,
		SearchRadTelmerio,
		SearchDisturbance,
		BulletSpeed,
		CoolTimeRate,
	}

	public enum AbnormalityKind
	{
		Poison = 0,
		Paralysis,
		Blessing,
		Jamming,
		WaterMove,
	}

	public enum TargetKind
	{
		Player = 0,
		Target,
		Friend,
		Friends,
		Enemy,
		Enemies,
		OwnUnit,
		HostileUnit,
	}

	public enum InvocationConditions
	{
		Telmerio = 0,
		Weapon,
		WithinTimes,
		AfterTimes,
		HitPoint,
	}

}
