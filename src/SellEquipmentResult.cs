/// <summary>
/// SellEquipmentの結果データクラス
/// </summary>
[System.Serializable]
public class SellEquipmentResult : ISetting
{

	/// <summary>
	/// 訓練ポイントの所持数
	/// </summary>
	public int point { get; set; }

	/// <summary>
	/// Set from the response and passed to onFinish together with point.
	/// </summary>
	public int[] deleteIds { get; set; }
}
