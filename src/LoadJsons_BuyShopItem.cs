using System.Collections.Generic;
using System.Linq;

/// <summary>
/// プレミアムショップ商品購入: buys shop_item_id (or the bundle shopBundleId) at price, or trades
/// it for exchange_item_id. data_status holds the server's answer (0 when bought).
/// </summary>
public class LoadJsons_BuyShopItem : ILoadJsonUserNlib<JsonData_BuyShopItemResult, BuyShopItemResult>
{
	public int categoryId;
	public int shop_item_id;
	public bool is_sale;
	public int price;
	public int shopBundleId;
	public int exchange_item_id;

	public int data_status;

	public override string getMyApiName() { return ApiTarget.Name.BuyShopItem.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("category_id", categoryId);
		param.Add("shop_item_id", shop_item_id);
		param.Add("is_sale", is_sale ? 1 : 0);
		param.Add("price", price);
		param.Add("shop_bundle_id", shopBundleId);
		param.Add("exchange_item_id", exchange_item_id);
		return param;
	}

	public override void OnDataStatus(int status)
	{
		data_status = status;
		base.OnDataStatus(status);
	}

	/// <summary>
	/// The bought item, or null when the reply had none.
	/// </summary>
	public BuyShopItemResult getResult()
	{
		return data.Count > 0 ? data.First().Value : null;
	}
}
