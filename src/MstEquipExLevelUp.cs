/// <summary>
/// 武器ExLvの上限Up. One row per rarity: the number of items one ExLv step takes.
/// </summary>
[System.Serializable]
public class MstEquipExLevelUp : ISetting
{
	public int itemNum;
}
