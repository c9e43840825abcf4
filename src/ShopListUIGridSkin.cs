using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroll grid of the skin shop. ResetSkinList builds one item per entry of ShopList from the
/// grid's first child and selects the first; a tap selects that item and shows it in the layout,
/// except while the grid is moving (RepositionLock). ExecBuyItem buys an item and reports the
/// outcome in a dialog.
/// </summary>
public class ShopListUIGridSkin : MonoBehaviour, IShopListView
{
	const string _ExecBuyItemMaskKey = "ShopListUIGridSkin.ExecBuyItem";

	GameObject _LayoutPrefab;
	UIGrid _Grid;
	UIScrollView _ScrollView;
	GameObject _ItemOrigin;
	List<GameObject> _Items = new List<GameObject>();
	Vector2 _LastClipOffset;

	public List<ShopItemData> ShopList { get; set; }

	public ShopItemData SelectedShopItem { get; private set; }

	/// <summary>
	/// True while the grid moves (dragged or springing back), so a tap that ends a drag is not taken
	/// as a choice.
	/// </summary>
	public bool RepositionLock { get; private set; }

	/// <summary>
	/// Binds the grid of the layout prefab; its first child is the item template and stays hidden.
	/// </summary>
	public void SetLayoutPrefab(GameObject prefab)
	{
		_LayoutPrefab = prefab;
		_Grid = prefab.GetComponentInChildren<UIGrid>(true);
		_ScrollView = prefab.GetComponentInChildren<UIScrollView>(true);
		if (_Grid != null && _Grid.transform.childCount > 0)
		{
			_ItemOrigin = _Grid.transform.GetChild(0).gameObject;
			_ItemOrigin.SetActive(false);
		}
	}

	public void ResetSkinList()
	{
		foreach (var item in _Items)
		{
			item.RemoveSelfImmediate();
		}
		_Items.Clear();
		SelectedShopItem = null;

		if (_ItemOrigin == null || ShopList == null)
		{
			return;
		}
		foreach (ShopItemData data in ShopList)
		{
			GameObject item = FactoryPrefab.Create(_ItemOrigin, _Grid.gameObject);
			item.SetActive(true);
			UISprite icon = item.GetComponentFromTarget<UISprite>("icon");
			if (icon != null)
			{
				icon.atlas = UtilityUI.GetAtlas(UtilityUI.UIAssetKind.Icon);
				icon.spriteName = data.iconName;
			}
			UILabel label = item.GetComponentFromTarget<UILabel>("Label");
			if (label != null)
			{
				label.text = data.name;
			}
			ShopItemData target = data;
			UIEventTrigger trigger = item.GetComponent<UIEventTrigger>();
			if (trigger == null) trigger = item.AddComponent<UIEventTrigger>();
			EventDelegate.Set(trigger.onClick, () => OnClickItem(target));
			_Items.Add(item);
		}
		_Grid.Reposition();
		if (_ScrollView != null)
		{
			_ScrollView.ResetPosition();
		}
		SelectedShopItem = ShopList.Count > 0 ? ShopList[0] : null;
		SelectMark();
	}

	public void OnClickItem(ShopItemData shopItemData)
	{
		if (RepositionLock)
		{
			return;
		}
		SelectedShopItem = shopItemData;
		SelectMark();
		ShopTelmerioSkinLayout layout = GetComponentInParent<ShopTelmerioSkinLayout>();
		if (layout != null)
		{
			layout.ChangeShopItemData();
		}
	}

	/// <summary>
	/// Buys (or, for costType 2, trades for) the item and shows the outcome. The owner profile is
	/// reloaded after a purchase.
	/// </summary>
	public void ExecBuyItem(ShopItemData shopItemData)
	{
		ScreenMaskController.setActive(true, _ExecBuyItemMaskKey);

		LoadJsons_BuyShopItem api = gameObject.ReAddingComponent<LoadJsons_BuyShopItem>();
		api.categoryId = shopItemData.category;
		api.shop_item_id = shopItemData.shopItemId;
		api.is_sale = shopItemData.isSale;
		api.price = shopItemData.price;

		QueboxCollection.createQueboxAndAddQue(_ExecBuyItemMaskKey,
							  () => { return api.isLoaded(); },
							  () => { BuyItemDelegate(api, shopItemData); });
	}

	void BuyItemDelegate(LoadJsons_BuyShopItem api, ShopItemData shopItemData)
	{
		ScreenMaskController.setActive(false, _ExecBuyItemMaskKey);

		string text;
		if (api.data_status == 0)
		{
			string key = shopItemData.costType == 2 ? "Lobby_Shop.TradeItem_Complete" : "Lobby_Shop.BuyShopItem_Complete";
			text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, key, shopItemData.name);
			OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		}
		else
		{
			text = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "ILoadJsonUserNlib.getMessage");
		}

		// Parts 0 and 1 are the dialog text and part 2 the button label.
		string[] message = text.Split(',');
		var customs = new Dictionary<DialogController.selector, DialogController.Customize>();
		customs.Add(DialogController.selector.submit, new DialogController.Customize()
		{
			text = message[2],
			action = () => { DialogController.setActive(false); }
		});
		DialogController.setActive(new string[] { message[0], message[1] }, customs, DialogRequestManager.Request.RequestType.message);
	}

	void SelectMark()
	{
		for (int i = 0; i < _Items.Count; i++)
		{
			Lobby.SetIconSelect(_Items[i], ShopList[i] == SelectedShopItem, true);
		}
	}

	void LateUpdate()
	{
		if (_ScrollView == null || _ScrollView.panel == null)
		{
			return;
		}
		Vector2 offset = _ScrollView.panel.clipOffset;
		RepositionLock = (offset - _LastClipOffset).sqrMagnitude > 0.01f;
		_LastClipOffset = offset;
	}
}
