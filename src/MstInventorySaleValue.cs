//売却価格テーブル
[System.Serializable]
public class MstInventorySaleValue : ISetting
{
	//レアポイントの売却価格
	public int sale_rare_point { get; set; }

	//強化済みレート(4は400％相当)
	public int rate_lv { get; set; }

	//調整済みレート(3は300％相当)
	public int rate_tuning { get; set; }
}

//jsonファイル取得クラス
public class MstInventorySaleValueGetter : ISettingGetter<MstInventorySaleValue>
{
}
