using UnityEngine;

/// <summary>
/// Machine icon of the shop: the item on sale (shopItemList), the machine it sells (MstData), the
/// price, and for sets the set frame.
/// </summary>
public class UICardControllTelmerioShop : UICardControll
{
	private ShopItemData _ShopItem;
	private UILabel Label_cost;

	public MstMonster MstData { get; private set; }

	public ShopItemData shopItemList
	{
		get { return _ShopItem; }
		set
		{
			_ShopItem = value;
			MstData = _ShopItem == null ? null : ILoadJsonUserDefault<MstMonster>.GetInstance().Get(_ShopItem.itemId.ToString());
		}
	}

	/// <summary>
	/// Draws the machine's icon; a set that holds a skin (category 2) shows that skin instead.
	/// </summary>
	public void SetIcon(bool isSet)
	{
		if (card_base == null || MstData == null)
		{
			return;
		}
		if (isSet && _ShopItem.bundleData != null)
		{
			BundleItemInfo skinInfo = _ShopItem.bundleData.items.Find(x => x.category == 2);
			MstSkin skin = skinInfo == null ? null : ILoadJsonUserDefault<MstSkin>.GetInstance().Get(skinInfo.itemId.ToString());
			if (skin != null)
			{
				UtilityUI.SetMstMonsterSkinIcon(card_base, skin);
				return;
			}
		}
		UtilityUI.SetMstMonsterIcon(card_base, MstData);
	}

	/// <summary>
	/// Shows the price; a negative price hides it.
	/// </summary>
	public void SetCost(int price)
	{
		if (Label_cost == null)
		{
			return;
		}
		NGUITools.SetActive(Label_cost.gameObject, price >= 0);
		Label_cost.text = price.ToString();
	}

	/// <summary>
	/// Shows the set frame ("set") only on set items.
	/// </summary>
	public void SetIconFrame(bool isSet)
	{
		Transform frame = findTransform("set");
		if (frame != null)
		{
			NGUITools.SetActive(frame.gameObject, isSet);
		}
	}

	protected override void awakeControll()
	{
		base.awakeControll();
		Label_cost = getWidget<UILabel>("Label_cost");
	}
}
