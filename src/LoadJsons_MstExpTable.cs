/// <summary>
/// 経験値テーブル (the level growth coefficients). Master table read from Json/LoadJsons_MstGrowCoef.txt.
/// </summary>
public class LoadJsons_MstExpTable : ILoadJsonUserDefault<MstGrowCoef>
{
}
