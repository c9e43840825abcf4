/// <summary>
/// 成長補正テーブル. Master table read from Json/LoadJsons_MstGrowthCoefTable.txt.
/// </summary>
public class LoadJsons_MstGrowthCoefTable : ILoadJsonUserDefault<MstGrowthCoefTable>
{
}
