/// <summary>
/// 武器の固有設定. Master table read from Json/LoadJsons_WeaponProper.txt.
/// </summary>
public class LoadJsons_WeaponProper : ILoadJsonUserDefault<WeaponProper>
{
}
