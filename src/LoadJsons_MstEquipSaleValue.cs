/// <summary>
/// 武器売却マスター. Master table read from Json/LoadJsons_MstEquipSaleValue.txt.
/// </summary>
public class LoadJsons_MstEquipSaleValue : ILoadJsonUserDefault<MstEquipSaleValue>
{
}
