using System;
using System.Collections.Generic;

/// <summary>
/// 購入結果. name is the item bought; bundleGachaTickets are the gacha draws a bought set gives,
/// each run as a virtual ticket.
/// </summary>
[Serializable]
public class BuyShopItemResult : ISetting
{
	[Serializable]
	public class BundleGachaData
	{
		public int gachaId;
		public int type;			// gacha_type
		public int ticketId;		// virtual_ticket
	}

	public string name;
	public List<BundleGachaData> bundleGachaTickets = new List<BundleGachaData>();
}
