/// <summary>
/// 武器情報. Master table read from Json/LoadJsons_WeaponStatus.txt.
/// </summary>
public class LoadJsons_WeaponSetting : ILoadJsonUserDefault<WeaponStatus>
{
}
