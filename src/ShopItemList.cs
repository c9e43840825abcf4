/*
 * Defines shop product records that extend PrizeData with price, display, purchase-limit and
 * sale-period fields, plus a getter typed to them. ShopItemList groups item data and bundle data
 * into two lists.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ショップ商品リストデータ.
/// </summary>
public class JsonData_ShopProductData : JsonData {
}

/// <summary>
/// ショップ商品データ.
/// </summary>
[Serializable]
public class ShopProductData : PrizeData {
	public int id{ get; set; }
	public int shopId{ get; set; }
	public string name{ get; set; }
	public int unitId{ get; set; }
	public int costType{ get; set; }
	public int price{ get; set; }
	public string comment{ get; set; }
	public int layoutType{ get; set; }
	public string assetBundle{ get; set; }
	public string atlasName{ get; set; }
	public string spriteName{ get; set; }
	public int limitType{ get; set; }
	public int limitNum{ get; set; }
	public MyDateTime startDate{ get; set; }
	public MyDateTime endDate{ get; set; }

	/// <summary>
	/// Fills unset inherited fields before the lookup: category 0 becomes 4, count 0 becomes 1, and
	/// itemId 0 takes this product's id. For example, id 12 with itemId 0 looks up item 12. Returns
	/// true only when getMstItem finds a master entry.
	/// </summary>
	public bool initial(){

		if(category == 0){
			category = 4;
		}
		if( count  == 0 ) count = 1;
		if(itemId == 0){
			itemId = id;
		}
		MstItem mstItem = this.getMstItem<MstItem>();
		if( mstItem != null){
			return true;
		}else{
			return false;
		}
	}

}

/// <summary>
/// ショップ商品データゲッター.
/// </summary>
public class ShopItemListGetter : ISettingGetter<ShopProductData>{

}

/// <summary>
/// ショップ商品リスト: the items on sale and the sets among them.
/// </summary>
[Serializable]
public class ShopItemList : ISetting {
	public List<ShopItemData> itemList;
	public List<ShopBundleData> bundleList;
}
