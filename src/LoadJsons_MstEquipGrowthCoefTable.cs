/// <summary>
/// 武器成長補正テーブル. Master table read from Json/LoadJsons_MstEquipGrowthCoefTable.txt.
/// </summary>
public class LoadJsons_MstEquipGrowthCoefTable : ILoadJsonUserDefault<MstEquipGrowthCoefTable>
{
}
