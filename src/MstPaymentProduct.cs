/// <summary>
/// 課金マスタデータ. Data is one product of the store: its store product id, the name shown in
/// the dialogs, the number of points it gives and its price in yen.
/// </summary>
[System.Serializable]
public class MstPaymentProduct : ISetting
{
	[System.Serializable]
	public class Data
	{
		public string product_id { get; set; }
		public string name { get; set; }
		public int item_quantity { get; set; }
		public int price { get; set; }
	}
}
