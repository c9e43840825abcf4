/// <summary>
/// 武器経験値テーブル. Master table read from Json/LoadJsons_MstEquipExpTable.txt.
/// </summary>
public class LoadJsons_MstEquipExpTable : ILoadJsonUserDefault<MstEquipExpTable>
{
}
