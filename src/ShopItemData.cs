using System;

/// <summary>
/// One item of the shop list: what is sold (category, itemCategory, itemId and count), how it is
/// shown, its price and currency, sale and lock state and its purchase limit. bundleData is set
/// for the items sold as a set.
/// </summary>
[Serializable]
public class ShopItemData
{
	/// <summary>
	/// 販売区分 (category).
	/// </summary>
	public enum ShopItemCategory
	{
		Telmerio = 1,
		TelmerioSkin = 2,
		TimeSale = 3,
		Ticket = 4,
		Point = 5,
		Repair = 6,
		BPCharge = 7,
		SubPilot = 8,
	}

	/// <summary>
	/// 商品の種類 (itemCategory); time-sale items are laid out by it.
	/// </summary>
	public enum ItemCategory
	{
		Zoid = 1,
		Skin = 2,
		Parts = 3,
		Ticket = 4,
		Metal = 5,
		Item = 6,
		BPCharge = 7,
		Memory = 8,
		SubPilot = 9,
	}

	public int shopItemId;
	public int category;
	public int itemCategory;
	public int itemId;
	public int itemCount;
	public int charaId;

	public string name;
	public string description;
	public string iconName;

	public int price;
	public int costType;					// 2: 交換(通貨), 4: 補填, その他: 有償
	public bool isSale;
	public bool isLocked;
	public int unlockMissionDetailId;		// 0: ミッションによるロックなし

	public int limitType;					// 0: 購入制限なし
	public int limitCount;
	public int remainingCount;
	public int remainingSeconds;			// 販売終了までの秒数 (0: 期限なし)

	[NonSerialized]
	public ShopBundleData bundleData;

	/// <summary>
	/// True when the item has a purchase limit and none are left to buy.
	/// </summary>
	public bool IsPurchaseLimit
	{
		get { return limitCount != 0 && remainingCount <= 0; }
	}
}
