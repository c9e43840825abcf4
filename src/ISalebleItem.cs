/// <summary>
/// Turns the two serialized sale-price strings into integers, parsing each one on first read and
/// caching it in a SaleValueCheck. sale_tp and sale_rare read through these lazy properties, so
/// edits to sale_tp_value or sale_rare_value after that first read are not seen.
/// </summary>
public class ISalebleItem : ISetting
{
	/// <summary>
	/// 訓練ポイントの売却価格
	/// </summary>
	[UnityEngine.SerializeField] public string sale_tp_value;

	/// <summary>
	/// レアポイントの売却価格
	/// </summary>
	[UnityEngine.SerializeField] public string sale_rare_value;

	SaleValueCheck _sale_rare_data;

	SaleValueCheck sale_rare_data
	{
		get
		{
			if (_sale_rare_data == null)
			{
				_sale_rare_data = new SaleValueCheck(SaleValueCheck.value_type.rare_point, sale_rare_value);
			}
			return _sale_rare_data;
		}
	}

	SaleValueCheck _sale_tp_data;

	SaleValueCheck sale_tp_data
	{
		get
		{
			if (_sale_tp_data == null)
			{
				_sale_tp_data = new SaleValueCheck(SaleValueCheck.value_type.training_point, sale_tp_value);
			}
			return _sale_tp_data;
		}
	}

	/// <summary>
	/// 売却価格（訓練ポイント）
	/// </summary>
	public int sale_tp { get { return sale_tp_data.value; } }

	/// <summary>
	/// 売却価格（レアポイント）
	/// </summary>
	public int sale_rare { get { return sale_rare_data.value; } }

	public class SaleValueCheck
	{
		public enum value_type
		{
			training_point,
			rare_point
		}

		public value_type type;

		public bool enable;

		public int value;

		public SaleValueCheck(value_type t, string v)
		{
			type = t;
			int check_int;
			// Null, empty or non-numeric text such as "12a" gives enable false and value -1; "150"
			// gives enable true and value 150.
			enable = int.TryParse(v, out check_int);
			value = enable ? check_int : -1;
		}
	}
}
