using UnityEngine;

/// <summary>
/// Slot of the shop's machine list. OnView hands the slot's item on sale to its icon.
/// </summary>
public class CardObjBaseTelmerioShop : ItemObjBase
{
	public UICardControllTelmerioShop uiCardControll;
	public ShopItemData shopItemList;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseTelmerioShop item)
	{
		if (uiCardControll != null)
		{
			uiCardControll.shopItemList = item.shopItemList;
		}
	}
}
