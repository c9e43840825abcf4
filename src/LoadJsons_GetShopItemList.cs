using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// アイテム商品リスト取得: the items and bundles of the shop category categoryId. onFinish gets the
/// list (null when the reply had none).
/// </summary>
public class LoadJsons_GetShopItemList : ILoadJsonUserNlib<JsonData_ShopItemData, ShopItemList>
{
	public int categoryId;
	public Action<ShopItemList> onFinish;

	public override string getMyApiName() { return ApiTarget.Name.GetShopItemList.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("category_id", categoryId);
		return param;
	}

	public override void OnLoad()
	{
		if (onFinish != null)
		{
			onFinish(data.Count > 0 ? data.First().Value : null);
		}
		base.OnLoad();
	}
}
