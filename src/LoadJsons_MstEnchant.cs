/// <summary>
/// 武器付加EMP. Master table read from Json/LoadJsons_MstEnchant.txt.
/// </summary>
public class LoadJsons_MstEnchant : ILoadJsonUserDefault<MstEnchant>
{
}
