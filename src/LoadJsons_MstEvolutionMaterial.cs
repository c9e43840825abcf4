/// <summary>
/// 進化条件とレシピ. Master table read from Json/LoadJsons_MstEvolutionMaterial.txt.
/// </summary>
public class LoadJsons_MstEvolutionMaterial : ILoadJsonUserDefault<MstEvolutionMaterial>
{
}
