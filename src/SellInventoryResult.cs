/// <summary>
/// SellInventoryの結果データクラス
/// </summary>
[System.Serializable]
public class SellInventoryResult : ISetting
{
	/// <summary>
	/// レアポイントの所持数
	/// </summary>
	public int rarePoint { get; set; }
}
