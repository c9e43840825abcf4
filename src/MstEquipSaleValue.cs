/// <summary>
/// 武器売却マスター. One row per rarity, keyed by the rarity number.
/// </summary>
[System.Serializable]
public class MstEquipSaleValue : ISetting
{
	public int sale_rare_point;		// 売却の基本値
	public int rate_lv;				// レベル1あたりの加算値
	public int rate_tuning;			// チューニング値1あたりの加算値
}
