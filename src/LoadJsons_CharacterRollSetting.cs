/// <summary>
/// Declares seven role damage categories and a settings type with one float damage rate field per
/// category, loaded through ILoadJsonUserDefault.
/// </summary>
public class LoadJsons_CharacterRollSetting : ILoadJsonUserDefault<CharacterRollSetting>
{
	public enum RollDamageType
	{
		Fighter,
		Destroyer,
		Commander,
		Supporters,
		General,
		Soldier,
		Base
	};
}

public class CharacterRollSetting : ISetting
{
	public float fighterDamageRate;
	public float destroyerDamageRate;
	public float commanderDamageRate;
	public float supportersDamageRate;
	public float generalDamageRate;
	public float soldierDamageRate;
	public float baseDamageRate;
}
