/// <summary>
/// 武器ExLvの上限UpとStatus上昇判定. Master table read from Json/LoadJsons_MstEquipExLevelUp.txt.
/// </summary>
public class LoadJsons_MstEquipExLevelUp : ILoadJsonUserDefault<MstEquipExLevelUp>
{
}
