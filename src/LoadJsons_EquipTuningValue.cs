/// <summary>
/// 武器調整値の参照テーブル. Master table read from Json/LoadJsons_EquipTuningValue.txt.
/// </summary>
public class LoadJsons_EquipTuningValue : ILoadJsonUserDefault<EquipTuningValue>
{
}
