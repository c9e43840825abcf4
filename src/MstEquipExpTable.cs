/// <summary>
/// 武器経験値テーブル. Keyed by level: the experience that level needs.
/// </summary>
[System.Serializable]
public class MstEquipExpTable : ISetting
{
	public int exp;
}
