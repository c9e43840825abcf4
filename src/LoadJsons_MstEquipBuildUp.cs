/// <summary>
/// 武器強化レシピ. Master table read from Json/LoadJsons_MstEquipBuildUp.txt.
/// </summary>
public class LoadJsons_MstEquipBuildUp : ILoadJsonUserDefault<MstEquipBuildUp>
{
}
