/// <summary>
/// 覇王強化レシピ. Master table read from Json/LoadJsons_MstBuildUp.txt.
/// </summary>
public class LoadJsons_MstBuildUp : ILoadJsonUserDefault<MstBuildUp>
{
}
