using System;
using System.Collections.Generic;

/// <summary>
/// セット販売. The set of one shop item: its name, price and currency, how often it was bought of
/// how many times allowed, when its sale ends (null for no end), and the items and gacha draws it
/// holds.
/// </summary>
[Serializable]
public class ShopBundleData
{
	public int shopBundleId;
	public int shopItemId;
	public string name;
	public int price;
	public int costType;
	public int buyCount;
	public int maxBuyCount;
	public MyDateTime endDate;
	public List<BundleItemInfo> items;
	public List<BundleGachaInfo> gachas;
}
