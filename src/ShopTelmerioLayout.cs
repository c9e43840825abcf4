/*
 * Runs a lobby shop screen that lists purchasable Telmerio entries, either as single items or as
 * sets, and drives their purchase. Update steps through a small state machine. It requests the
 * shop item list, and OnSetItemData stores the list, derives the set subset and picks the current
 * item. Once the parts supplied through Attach and the lobby background are ready, it runs either
 * a first-time InitializeTelmerio or a lighter reinitialize. The buy buttons lead through ticket
 * checks or currency checks to confirmation dialogs, then to a queued LoadJsons_BuyShopItem
 * request whose result buyItemDelegate turns into a message, a profile reload and, for some sets,
 * a virtual gacha draw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShopTelmerioLayout : MonoBehaviour
{
	/// <summary>
	/// Attach converts a telegram's parameter into one of these values with MyRefretion.parseEnum,
	/// and the value decides which field is filled.
	/// </summary>
	public enum AttachPrefab
	{
		TelmerioDetail,
		TelmerioCatalog,
		ListView,

		TelmerioSetDetail,
	}

	/// <summary>
	/// Single lists every shop item and prices it from the item itself. Set lists only items that
	/// have a bundle entry and takes price, cost type, remaining count and end date from that
	/// bundle.
	/// </summary>
	public enum Mode
	{
		Single,

		Set,
	}

	/// <summary>
	/// Each ScreenMaskController on/off pair must use the same key to match up. The buy key also
	/// names the QueboxCollection queue that waits for the purchase response.
	/// </summary>
	const string _ExecBuyItemMaskKey = "ExecBuyItem";
	const string _ResetShopTelmerioMaskKey = "ResetShopTelmerio";
	
	/// <summary>
	/// Update advances GetItemList to GetItemListWait; OnSetItemData then sets WaitLoading,
	/// IsLoaded moves it to InitializeTelmerioSelect, and initialization leaves it in
	/// TelmerioSelect or TelmerioSetSelect, both idle. Within this class
	/// InitializeTelmerioSetSelect can only be reached through SetStep.
	/// </summary>
	public enum ShopTelmerioSelectStep
	{
		None,
		GetItemList,
		GetItemListWait,

		WaitLoading,
		InitializeTelmerioSelect,
		TelmerioSelect,
		
		InitializeTelmerioSetSelect,
		TelmerioSetSelect
	}
	
	[SerializeField]
	ShopTelmerioSelectStep _ProcessStep;
	
	[SerializeField]
	private Mode _Mode;
	
	[SerializeField]
	ShopTelmerioDetail _TelmerioDetail;

	[SerializeField]
	ShopTelmerioSetDetail _TelmerioSetDetail;
	
	[SerializeField]
	ShopTelmerioCatalog _TelmerioCatalog;
	
	[SerializeField]
	GameObject _ListView;

	/// <summary>
	/// Kept across enable cycles. OnSetItemData re-finds it by shopItemId in each freshly fetched
	/// list, so the selection survives a reload.
	/// </summary>
	[SerializeField]
	ShopItemData _CurrentShopItem;

	ShopItemList _ShopItemDataList;

	/// <summary>
	/// Subset of the fetched items that have a matching bundle, each with bundleData filled in.
	/// Stays null until a non-empty list arrives.
	/// </summary>
	List<ShopItemData> _SetItemList;

	MstMonster _CurrentTelmerioData;

	/// <summary>
	/// UI references found by path in InitializeTelmerio and null-checked before most uses, since a
	/// layout may lack some of them. _Limit and _LimitLabel are looked up only in set mode.
	/// </summary>
	UILabel _PriceLabel;
	UISprite _PriceIcon;
	GameObject _SaleIcon;
	UILabel _BuyButtonLabel;
	GameObject _BuyButton;
	GameObject _BuyButtonSoldOut;
	GameObject _Limit;
	UILabel _LimitLabel;
	GameObject _SetButton;
	GameObject _DetailButton;
	UILabel _NotForSaleLabel;

	public void SetStep( ShopTelmerioSelectStep step )
	{
		_ProcessStep = step;
	}
	public void SetMode( Mode mode )
	{
		_Mode = mode;
	}

	/// <summary>
	/// Derived only from _Mode, so SetMode has to be called before the screen initializes;
	/// IsLoaded, the init branch and UpdateUI all read it.
	/// </summary>
	public bool _IsSetSale
	{
		get
		{
			return _Mode == Mode.Set;
		}
	}

	/// <summary>
	/// Single mode needs _TelmerioDetail and set mode needs _TelmerioSetDetail; both need the
	/// catalog and the list view from Attach, plus a finished background change. For example, set
	/// mode with no _TelmerioDetail still counts as loaded.
	/// </summary>
	bool IsLoaded
	{
		get
	    {
            return (_IsSetSale || _TelmerioDetail != null) && 
					(!_IsSetSale || _TelmerioSetDetail != null ) &&
					_TelmerioCatalog != null &&
					_ListView != null && 
					SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged;
	    }
	}
	MstMonster CurrentMstTelmerioData
	{
		get { return _CurrentTelmerioData; }
	}
	/// <summary>
	/// When true, the next initialization takes a Reinitialize path that reuses the UI already set
	/// up. OnEnable sets it once the catalog is loaded, and the sale-info mismatch dialog sets it
	/// too. The Reinitialize methods clear it.
	/// </summary>
	bool _ResetShopTelmerio;
	/// <summary>
	/// Callback for the item list request. On a null or empty list it returns before changing the
	/// step, so the screen stays in GetItemListWait.
	/// </summary>
	void OnSetItemData( ShopItemList value )
	{
		_ShopItemDataList = value;
		_SetItemList = null;
		if (value == null || value.itemList == null) { return; }
		if (_ShopItemDataList.itemList.Count <= 0) { return; }


		// Keeps items whose shopItemId appears in bundleList. For example, items 10, 11 and 12
		// with a bundle only for 11 give a set list of just item 11.
		_SetItemList = _ShopItemDataList.itemList.FindAll(
			item => _ShopItemDataList.bundleList.Find(x => x.shopItemId == item.shopItemId) != null
		);

		for ( int i = 0 ; i < _SetItemList.Count ; i ++ )
		{
			var item = _SetItemList[i];
			// Attaches the bundle to each set item so that UpdateUI and the buy methods can read
			// the set price straight from item.bundleData.
			item.bundleData = _ShopItemDataList.bundleList.Find( x => x.shopItemId == item.shopItemId );
        }

		// The monster is looked up from the first item only when nothing has been selected yet, so
		// a previous selection is kept on reload.
		if (_CurrentTelmerioData == null)
		{
			_CurrentTelmerioData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(_ShopItemDataList.itemList[0].itemId.ToString());
		}

		if (_CurrentShopItem == null)
		{
			_CurrentShopItem = _ShopItemDataList.itemList[0];
		}
		else
		{
			// Swaps in the matching object from the new list so that price, flags and bundleData
			// are fresh. If no item matches, the first item is used instead.
			foreach (ShopItemData item in _ShopItemDataList.itemList)
			{
				if (_CurrentShopItem.shopItemId == item.shopItemId)
				{
					_CurrentShopItem = item;
					_ProcessStep = ShopTelmerioSelectStep.WaitLoading;
					return;
				}
			}

			_CurrentShopItem = _ShopItemDataList.itemList[0];
		}
		_ProcessStep = ShopTelmerioSelectStep.WaitLoading;
	}

	/// <summary>
	/// First-time setup once IsLoaded holds. It hides the lobby character, parents the catalog and
	/// detail windows, finds UI parts by path, wires the button triggers and fills the catalog.
	/// _CurrentShopItem is already set here, because OnSetItemData reaches WaitLoading only after
	/// assigning it.
	/// </summary>
	void InitializeTelmerio()
	{
		SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.HideCharacter();
		
		GameObject catalogWindow = gameObject.FindGameObject("catalog_window");
		_TelmerioCatalog.SetParent(catalogWindow);
		_ListView.SetActive(true);

		GameObject telmerioWindow = gameObject.FindGameObject("detail_window");

		_PriceLabel = gameObject.FindGameObject("currency_base/Label").GetComponent<UILabel>();
		GameObject priceIconGo = gameObject.FindGameObject("currency_base/currency");
		if(priceIconGo != null)
		{
			_PriceIcon = priceIconGo.GetComponent<UISprite>();
		}
		_SaleIcon = gameObject.FindGameObject("currency_base/sale");
		_BuyButtonLabel = gameObject.FindGameObject("btn_buy/Label").GetComponent<UILabel>();
		_BuyButton = gameObject.FindGameObject("btn_buy");
		_BuyButtonSoldOut = gameObject.FindGameObject("soldout");
		var notForSaleGo = gameObject.FindGameObject( "not_for_sale" );
		if( notForSaleGo )
		{
			_NotForSaleLabel = notForSaleGo.FindComponent<UILabel>( "Label_not" );
			if( _NotForSaleLabel )
			{
				_NotForSaleLabel.text= Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "NotForSale" );
				if( _CurrentShopItem.IsPurchaseLimit ) 
				{
					_NotForSaleLabel.GetParent().SetActive( true );
                }
				else
				{
					_NotForSaleLabel.GetParent().SetActive( false );
				}
			}
		}
		// Runs before the catalog is set up, which puts the model and the detail data on the
		// current monster first.
		SelectedTelmerio(_CurrentTelmerioData);

		if (!_IsSetSale)
		{
			_ListView.name = "TelmerioListView";
			GameObject iconPrefab = _ListView.FindGameObject("DragRoot/Offset/size_grid/UI_parts_zoid_icon");
			// Single mode gives the catalog the full item list with the flag false; set mode gives
			// it only _SetItemList with the flag true.
			_TelmerioCatalog.SetUp(_ListView, _ShopItemDataList.itemList, iconPrefab, false);
			// SelectedTelmerio may replace the stored item with the first itemList entry whose
			// itemId matches the clicked monster. The step goes back to TelmerioSelect.
			_TelmerioCatalog.OnTelmerioClick = (telmerio) =>
			{
				_CurrentShopItem = telmerio.shopItemList;
				SelectedTelmerio(telmerio.MstData);
				_TelmerioCatalog.ChangeTelmerioIconSelected(telmerio.gameObject);
				_ProcessStep = ShopTelmerioSelectStep.TelmerioSelect;
			};
			_TelmerioCatalog.Resetting(_ShopItemDataList.itemList);
			
			if (telmerioWindow != null)
			{
				_TelmerioDetail.SetParent(telmerioWindow);
			}


			_DetailButton = gameObject.FindGameObject("detail_btn");
			// The trigger is bound by method name string, so renaming ChangeDetailWindow,
			// SelectedTelmerioColor or SelectedTelmerioSet breaks these buttons.
			LPDNGUI.SetEventTrigger(_DetailButton, this, "ChangeDetailWindow", "onClick");

			// Purchase-limited items hide the price block and put "----" in its label.
			if (_PriceLabel != null)
			{
				if (!_CurrentShopItem.IsPurchaseLimit)
				{
                    _PriceLabel.GetParent().SetActive(true);
					_PriceLabel.text = _CurrentShopItem.price.ToString();
                }
				else
				{
					_PriceLabel.GetParent().SetActive(false);
					_PriceLabel.text = "----";
				}
            }

			if (priceIconGo != null)
			{
				_PriceIcon = priceIconGo.GetComponent<UISprite>();
				// Cost type 2 picks one currency sprite and every other value picks the other.
				// UpdateUI uses the same rule, and BuyWithMetalOrGold uses it to choose between
				// trade and buy.
				if (_CurrentShopItem.costType.Equals(2))
				{
					_PriceIcon.spriteName = "header_icon_currency";
				}
				else
				{
					_PriceIcon.spriteName = "header_icon_charges";
				}
			}

			if(_SaleIcon)
			{
				if (_CurrentShopItem.isSale == true)
				{
					_SaleIcon.SetActive(true);
				}
				else
				{
					_SaleIcon.SetActive(false);
				}
			}

			GameObject colorButton = gameObject.FindGameObject("btn_zoid_color");
			LPDNGUI.SetEventTrigger(colorButton, this, "SelectedTelmerioColor", "onClick");

			_SetButton = gameObject.FindGameObject("btn_zoid_set");
			if (_SetButton != null)
			{
				LPDNGUI.SetEventTrigger(_SetButton, this, "SelectedTelmerioSet", "onClick");
				// The set button shows only when the fetched list has at least one bundle.
				if (_ShopItemDataList.bundleList == null || _ShopItemDataList.bundleList.Count <= 0)
				{
					_SetButton.SetActive(false);
				}
				else
				{
					_SetButton.SetActive(true);
				}
			}

			APEvent_Lobby_ChildBase.SetBackButtonAction(BackButtonActionHome, true);
			

			_ProcessStep = ShopTelmerioSelectStep.TelmerioSelect;
		}
		else
		{
			// These lookups run only in set mode, so in single mode _Limit stays null and
			// UpdateUITime returns at once.
			_Limit = gameObject.FindGameObject("limit");
			_LimitLabel = gameObject.FindGameObject("limit/Label_limit").GetComponent<UILabel>();

			_ListView.name = "TelmerioSetListView";
			GameObject iconPrefab = _ListView.FindGameObject("DragRoot/Offset/size_grid/UI_parts_set_icon");
            _TelmerioCatalog.SetUp(_ListView, _SetItemList, iconPrefab, true);
            _TelmerioCatalog.OnTelmerioClick = (telmerio) =>
            {
                _CurrentShopItem = telmerio.shopItemList;
                SelectedTelmerio(telmerio.MstData);
                _TelmerioCatalog.ChangeTelmerioIconSelected(telmerio.gameObject);
                _ProcessStep = ShopTelmerioSelectStep.TelmerioSetSelect;
            };

            if (telmerioWindow != null)
			{
				_TelmerioSetDetail.SetParent(telmerioWindow);
			}

			// Set mode finishes its first setup through the reinitialize routine, which also sets
			// the step.
			ReinitializeTelmerioSet();
		}
	}

	/// <summary>
	/// Passes "IN" to the header and footer when they report their reduced layouts, then returns to
	/// the root shop state.
	/// </summary>
	void BackButtonActionHome()
	{
		if (ParameterUserProfile.IsHeaderOnly())
		{
			ParameterUserProfile.instance.ChangeParametor("IN");
		}
		if (LobbyFooterController.IsFooterBackAndHomeOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		}
		APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Shop));
	}
	/// <summary>
	/// In set mode the back button returns to the single Telmerio shop instead of the shop root.
	/// </summary>
	void BackButtonActionSetShop()
	{
		LocationEntityBase<Lobby_ShopTelmerio>.getInstance().ShowTelmerioShop();
	}

	/// <summary>
	/// Re-entry path for single mode. It relies on _DetailButton and _SetButton having been found
	/// by an earlier InitializeTelmerio, re-syncs the catalog to the refreshed list, and lowers the
	/// reset mask that the sale-info mismatch path may have raised.
	/// </summary>
	void ReinitializeTelmerio()
	{
		SelectedTelmerio(_CurrentTelmerioData);
		_TelmerioDetail.SetActive(true);
		
		UpdateUI();
		
		_ListView.SetActive(true);
		
		_DetailButton.SetActive(true);
		
		if (_ShopItemDataList.bundleList == null || _ShopItemDataList.bundleList.Count <= 0)
		{
			_SetButton.SetActive(false);
		}
		else
		{
			_SetButton.SetActive(true);
		}
		
		_TelmerioCatalog.ChangeShopItem(_CurrentShopItem);
		_TelmerioCatalog.Resetting(_ShopItemDataList.itemList);

		APEvent_Lobby_ChildBase.SetBackButtonAction(BackButtonActionHome, true);

		_ResetShopTelmerio = false;
		ScreenMaskController.setActive(false, _ResetShopTelmerioMaskKey);
		_ProcessStep = ShopTelmerioSelectStep.TelmerioSelect;
	}

	/// <summary>
	/// Keeps the current monster if it matches a set item, or falls back to the first set item, so
	/// _SetItemList must be non-empty here. It also serves as the first setup for set mode.
	/// </summary>
	void ReinitializeTelmerioSet()
	{
		// Matches the item's itemId as a string against the monster's index; for example, itemId
		// 1203 matches index "1203".
		ShopItemData item = _SetItemList.Find(x => x.itemId.ToString() == _CurrentTelmerioData.index);
		if (item == null)
		{
			_CurrentTelmerioData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(_SetItemList[0].itemId.ToString());
			_CurrentShopItem = _SetItemList[0];
		}
		else
		{
			_CurrentTelmerioData = ILoadJsonUserDefault<MstMonster>.GetInstance().Get(item.itemId.ToString());
			_CurrentShopItem = item;
		}
		SelectedTelmerio(_CurrentTelmerioData);
        _TelmerioSetDetail.SetActive(true);

        UpdateUI();
		_ListView.SetActive(true);
		_TelmerioCatalog.ChangeShopItem(_CurrentShopItem);
        _TelmerioCatalog.Resetting(_SetItemList);
        
		APEvent_Lobby_ChildBase.SetBackButtonAction(BackButtonActionSetShop, true);

        _ResetShopTelmerio = false;
		ScreenMaskController.setActive(false, _ResetShopTelmerioMaskKey);
        _ProcessStep = ShopTelmerioSelectStep.TelmerioSetSelect;
    }

	/// <summary>
	/// Returns the bundle whose shopItemId equals that of the given item, or of the current item
	/// when none is given. It returns null while no list has been fetched.
	/// </summary>
	ShopBundleData GetBundleData( ShopItemData item = null )
	{
		if( _ShopItemDataList == null )
		{
			return null;
		}
		if( item == null )
		{
			item = _CurrentShopItem;
		}

		return _ShopItemDataList.bundleList.Find(x => x.shopItemId == item.shopItemId);
	}

	/// <summary>
	/// Stores the monster and pushes it to the detail view. It makes the first itemList entry with
	/// a matching itemId current, informs the catalog and the set detail, and refreshes the UI.
	/// With no match, the current item and the UI stay as they were.
	/// </summary>
	void SelectedTelmerio(MstMonster mstData)
	{
		_CurrentTelmerioData = mstData;

		if (_TelmerioDetail)
		{
			_TelmerioDetail.MstData = mstData;
		}
		foreach (ShopItemData item in _ShopItemDataList.itemList)
		{
			if (item.itemId.ToString() == mstData.index)
			{
				_CurrentShopItem = item;
				_TelmerioCatalog.ChangeShopItem(_CurrentShopItem);


				if (_TelmerioSetDetail)
				{
					_TelmerioSetDetail.MstData = _CurrentShopItem;
				}
				UpdateUI();
				break;
			}
		}


		// -1 stands for "no skin found". In set mode, the first bundle entry whose category is 2
		// supplies an item id, and the skin model for it is shown instead of the plain monster
		// model.
		int item_id = -1;
		if( _IsSetSale && _CurrentShopItem != null && _CurrentShopItem.bundleData != null )
		{
			BundleItemInfo itemInfo = _CurrentShopItem.bundleData.items.Find(x => x.category == 2);
			if( itemInfo != null )
			{
				item_id = itemInfo.itemId;
			}
		}
		if( item_id >= 0 )
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowSkinModel( item_id.ToString(), null );
		}
		else
		{
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowModel( mstData.index, null);
		}
	}
	
	/// <summary>
	/// Only non-null customizations are added, so the dialog gets a button only for each action
	/// that is supplied.
	/// </summary>
	void ShowDialog(string[] message, DialogController.Customize submitCustom, DialogController.Customize yesCustom, DialogController.Customize noCustom)
	{
		Dictionary<DialogController.selector, DialogController.Customize > customs = new Dictionary<DialogController.selector, DialogController.Customize>();
		if( submitCustom != null) customs.Add(DialogController.selector.submit, submitCustom);
		if( yesCustom != null) customs.Add(DialogController.selector.yes, yesCustom);
		if( noCustom != null) customs.Add(DialogController.selector.no, noCustom);
		
		
		DialogController.setActive( message, customs, DialogRequestManager.Request.RequestType.message );
	}
	
	/// <summary>
	/// Toggles the detail panel. Hiding it moves the background to shop01 and showing it moves it
	/// to shop00; the panel's state is read before it is flipped.
	/// </summary>
	void ChangeDetailWindow()
	{
		if(_TelmerioDetail.gameObject.activeInHierarchy)
		{
			SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation( LocationKind.shop01 );
		}
		else
		{
			SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation( LocationKind.shop00 );
		}
		_TelmerioDetail.SetActive(!_TelmerioDetail.gameObject.activeInHierarchy);
	}
	
	void SelectedTelmerioColor()
	{
		SystemBase<AudioManager2>.Instance.ReqSE( "SYS_ENTER" );
		LocationEntityBase<Lobby_ShopTelmerio>.getInstance().ShowTelmerioSkinShop();
	}
	
	void SelectedTelmerioSet()
	{
		LocationEntityBase<Lobby_ShopTelmerio>.getInstance().ShowTelmerioSetShop();
		SystemBase<AudioManager2>.Instance.ReqSE( "SYS_ENTER" );
	}
	
	/// <summary>
	/// A purchase-limited item hides the price and buy button, shows the not-for-sale label and
	/// returns early. Otherwise the buy button is shown, and the set or single branch fills price,
	/// icon and sale state.
	/// </summary>
	void UpdateUI()
	{
		if (_CurrentShopItem == null)
		{
			return;
		}
		if (_CurrentShopItem.IsPurchaseLimit)
		{
            if (_PriceIcon)
			{
				_PriceIcon.SetActive(false);
			}
            if (_PriceLabel)
			{
				_PriceLabel.GetParent().SetActive(false);
            }
			if (_BuyButton)
			{
				_BuyButton.SetActive(false);
            }
			if (_NotForSaleLabel)
			{
				_NotForSaleLabel.GetParent().SetActive(true);
            }
			return;
        }
        else
        {
            if (_BuyButton)
			{
				_BuyButton.SetActive(true);
            }
            if (_NotForSaleLabel)
			{
				_NotForSaleLabel.GetParent().SetActive(false);
			}
		}

		if (_IsSetSale)
		{
			var bundle_data = _CurrentShopItem.bundleData;
			// Without bundle data the rest of the set UI is left as it was.
			if (bundle_data == null)
			{
				return;
			}

			if (_PriceLabel)
			{
				_PriceLabel.text = bundle_data.price.ToString();
			}
			if (_PriceIcon)
			{
				int costType = bundle_data.costType;
				if (costType.Equals(2))
				{
					_PriceIcon.spriteName = "header_icon_currency";
				}
				else
				{
					_PriceIcon.spriteName = "header_icon_charges";
				}
			}
			if(_SaleIcon)
			{
				_SaleIcon.SetActive(false);
			}

			// Remaining purchases for the bundle: with maxBuyCount 3 and buyCount 1 the label is
			// formatted with 2 and 3 and the buy button shows. At 0 or below, the sold-out marker
			// replaces it.
			int remain = bundle_data.maxBuyCount - bundle_data.buyCount;
			if (_BuyButtonLabel)
			{
				string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.SetBuyButton",
					remain, bundle_data.maxBuyCount);
				// Keeps the existing label when the message lookup yields nothing.
				if (!string.IsNullOrEmpty(text))
				{
					_BuyButtonLabel.text = text;
				}
			}

			if (remain > 0)
			{
				if (_BuyButton)
				{
					_BuyButton.SetActive(true);
				}
				if (_BuyButtonSoldOut)
				{
					_BuyButtonSoldOut.SetActive(false);
				}
			}
			else
			{
				if (_BuyButton)
				{
					_BuyButton.SetActive(false);
				}
				if (_BuyButtonSoldOut)
				{
					_BuyButtonSoldOut.SetActive(true);
				}
			}

			if (_Limit)
			{
				// The limit block appears only when the bundle has an end date. UpdateUITime then
				// rewrites its text every frame.
				if (_CurrentShopItem.bundleData.endDate != null)
				{
					_Limit.SetActive(true);
				}
				else
				{
					_Limit.SetActive(false);
				}
			}
		}
		else
		{
			if (_PriceLabel)
			{
				_PriceLabel.GetParent().SetActive(true);
				_PriceLabel.text = _CurrentShopItem.price.ToString();
			}
			if (_PriceIcon)
			{
				_PriceIcon.SetActive(true);
				if (_CurrentShopItem.costType.Equals(2))
				{
					_PriceIcon.spriteName = "header_icon_currency";
				}
				else
				{
					_PriceIcon.spriteName = "header_icon_charges";
				}
			}
			if(_SaleIcon)
			{
				if (_CurrentShopItem.isSale == true)
				{
					_SaleIcon.SetActive(true);
				}
				else
				{
					_SaleIcon.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Called every frame from Update. It returns early unless the limit UI exists and is active
	/// and the current bundle has an end date. It then formats the month, day, hour and minute from
	/// GetJstTime.
	/// </summary>
	void UpdateUITime()
	{
		if( !_Limit || !_LimitLabel || _CurrentShopItem == null || _CurrentShopItem.bundleData == null || _CurrentShopItem.bundleData.endDate == null )
		{
			return;
		}
		if( _Limit.gameObject.activeSelf == false )
		{
			return;
		}
		var date = _CurrentShopItem.bundleData.endDate.GetJstTime();
		var str = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.LimitTime", date.Month, date.Day, date.Hour, date.Minute );
		if( str != null )
		{
				_LimitLabel.text = str;
			}
		}
	
	/// <summary>
	/// Every enable restarts at GetItemList, so the list is fetched again each time the screen is
	/// shown. The lighter reinitialize is chosen only when the catalog already reports loaded.
	/// </summary>
	void OnEnable()
	{
		_ProcessStep = ShopTelmerioSelectStep.GetItemList;
		if (_TelmerioCatalog != null && _TelmerioCatalog.IsLoaded)
		{
			_ResetShopTelmerio = true;
		}
	}
	
	void Update()
	{
		UpdateUITime();

		switch (_ProcessStep)
		{
		case ShopTelmerioSelectStep.GetItemList:
			{
				// Re-adds the request component on the Lobby_ShopTelmerio object with category 1.
				// Moving to GetItemListWait right away means only one request is made per entry
				// into GetItemList.
				LoadJsons_GetShopItemList api = LocationEntityBase<Lobby_ShopTelmerio>.getInstance().gameObject.ReAddingComponent<LoadJsons_GetShopItemList>();
                api.categoryId = 1;
                api.onFinish = OnSetItemData;
				_ProcessStep = ShopTelmerioSelectStep.GetItemListWait;
			}
			break;
		case ShopTelmerioSelectStep.WaitLoading:
			if (IsLoaded)
			{
				_ProcessStep = ShopTelmerioSelectStep.InitializeTelmerioSelect;
			}
			break;

		case ShopTelmerioSelectStep.InitializeTelmerioSelect:
			// Every path leaves this step, either through the step it sets or through the
			// reinitialize routines, so initialization runs only once per load.
			if (_ResetShopTelmerio)
			{
				if (_IsSetSale)
                {
                    ReinitializeTelmerioSet();
                }
                else
                {
                    ReinitializeTelmerio();
                }
            }
            else
            {
                InitializeTelmerio();
            }
			break;
		// Idle states. Catalog clicks and buttons act through callbacks rather than through this
		// switch.
		case ShopTelmerioSelectStep.TelmerioSelect:
			break;



		case ShopTelmerioSelectStep.InitializeTelmerioSetSelect:
			if (_ResetShopTelmerio)
			{
				ReinitializeTelmerioSet();
			}
			else
			{
				InitializeTelmerio();
			}
			break;
		case ShopTelmerioSelectStep.TelmerioSetSelect:
			break;


		}
	}
	
	/// <summary>
	/// None halts the state machine until OnEnable restarts it. The list view is hidden here, and
	/// the initialize paths turn it back on.
	/// </summary>
	void OnDisable()
	{
		_ProcessStep = ShopTelmerioSelectStep.None;
		
		if (_ListView)
		{
			_ListView.SetActive(false);
		}
	}
	
	/// <summary>
	/// Handles a telegram carrying a part for this screen. Detail, catalog and set detail are added
	/// as components on the telegram's object. The list view is created from the telegram's object
	/// under this object's root and kept inactive until initialization.
	/// </summary>
	private void Attach(VALVORIASendMessageTelegram arg)
	{
		AttachPrefab target = MyRefretion.parseEnum<AttachPrefab>(arg.Parameter);

		switch (target)
		{
		case AttachPrefab.TelmerioDetail:
			_TelmerioDetail = arg.gameObject.AddComponent<ShopTelmerioDetail>();
			break;
		case AttachPrefab.TelmerioCatalog:
			_TelmerioCatalog = arg.gameObject.AddComponent<ShopTelmerioCatalog>();
			break;
		case AttachPrefab.ListView:
			_ListView = FactoryPrefab.Create(arg.gameObject, gameObject.GetRoot());
			_ListView.SetActive(false);
			break;
		case AttachPrefab.TelmerioSetDetail:
			_TelmerioSetDetail = arg.gameObject.AddComponent< ShopTelmerioSetDetail>();
			break;
		}
	}
	
	/// <summary>
	/// Single-item purchase. The item box list is empty if either user data source is missing. If
	/// any owned item has category 50 and a count above zero, the ticket path handles the purchase
	/// entirely; otherwise it goes to a currency purchase.
	/// </summary>
	public void ZoidBuyOnButtonClick()
	{
		if (CurrentMstTelmerioData == null)
		{
			Debug.LogError("Not Selected is Telmerio");
			return;
		}

		List<ItemBoxData> itemList = (ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>.GetInstance() == null || ILoadJsonUserDefault<ItemBoxData>.GetInstance() == null) ?
			new List<ItemBoxData>() : ItemBoxDataGetter.GetList();

		List<ItemBoxData> ticketList = itemList.FindAll(ticket => ticket.category == 50 && ticket.num > 0);

		if (ticketList.Count > 0)
		{
			CheckTicket(ticketList);
			return;
		}

		BuyWithMetalOrGold();
	}

	/// <summary>
	/// Set purchases skip the ticket check and always go to a currency purchase with the bundle's
	/// price.
	/// </summary>
	public void ZoidSetBuyOnButtonClick()
	{
		if (CurrentMstTelmerioData == null)
		{
			Debug.LogError("Not Selected is Telmerio");
			return;
		}

		BuyWithMetalOrGold(true);
	}

	/// <summary>
	/// The localized currency-name list is split on commas and indexed by cost type, using the
	/// bundle's cost type for a set and the item's otherwise. For example, "A,B,C" with cost type 2
	/// gives "C". The routing to TradeItem or BuyItem reads the item's own cost type.
	/// </summary>
	void BuyWithMetalOrGold(bool set = false)
	{
		string[] purchase = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.UsePointName").Split(',');

		string point_name;
		if( set )
		{
			point_name = purchase[ _CurrentShopItem.bundleData.costType ].Trim();
		}
		else
		{
			point_name = purchase[ _CurrentShopItem.costType ].Trim();
		}
		
		if (_CurrentShopItem.costType.Equals(2))
		{
			TradeItem(point_name, set);
		}
		else
		{
			BuyItem(point_name, set);
		}
    }
	
    /// <summary>
    /// A locked item shows the lock message. If totalPaidPoint is below the price, a dialog offers
    /// to open the purchase state. Otherwise a confirmation runs ExecBuyItem after the dialog
    /// closes. Each message is split on commas, with entries 2 and 3 used as the yes and no labels.
    /// </summary>
    public void BuyItem(string point_name, bool set)
	{
		int price;
		string itemName;
		if (set)
		{
			price = _CurrentShopItem.bundleData.price;
			itemName = _CurrentShopItem.bundleData.name;
		}
		else
		{
			price = _CurrentShopItem.price;
			itemName = _CurrentShopItem.name;
		}

		if (_CurrentShopItem.isLocked)
		{
			ShowLockedMessage();
		}
		else if (ParameterUserProfile.OwnerProfile.totalPaidPoint < price)
		{
			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Eror_BuyStoneOnNotEnough", point_name);
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.yes, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false, () =>
						{
							APEvent_Lobby_ChildBase.changeState(typeof(LLState_Purchase), true);
						});
					}
				});
				customs.Add(DialogController.selector.no, new DialogController.Customize()
				{
					text = message[3],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
		else
		{
			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Event_Select_BuyItem", price.ToString(), itemName, point_name);
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.yes, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false, () =>
						{
							ExecBuyItem(set);
						});
					}
				});
				customs.Add(DialogController.selector.no, new DialogController.Customize()
				{
					text = message[3],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
	}

    /// <summary>
    /// Same flow as BuyItem, but it compares rarePoint with the price. The shortage dialog has only
    /// a submit button, and its message needs at least three comma-separated parts.
    /// </summary>
    public void TradeItem(string point_name, bool set)
	{
		int price;
		string itemName;
		if (set)
		{
			price = _CurrentShopItem.bundleData.price;
			itemName = _CurrentShopItem.bundleData.name;
		}
		else
		{
			price = _CurrentShopItem.price;
			itemName = _CurrentShopItem.name;
		}

		if (_CurrentShopItem.isLocked)
		{
			ShowLockedMessage();
		}
		else if (ParameterUserProfile.OwnerProfile.rarePoint < price)
		{
			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.cost_short", point_name);
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.submit, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
		else
		{
			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.TradeItem", price.ToString(), itemName, point_name);
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.yes, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false, () =>
						{
							ExecBuyItem(set);
						});
					}
				});
				customs.Add(DialogController.selector.no, new DialogController.Customize()
				{
					text = message[3],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
	}

	/// <summary>
	/// The first owned ticket that covers the current item starts a trade and ends the search. If
	/// none covers it, a dialog offers a normal currency purchase instead, always as a single item.
	/// </summary>
	public void CheckTicket(List<ItemBoxData> ticketList)
	{
		foreach (ItemBoxData ticket in ticketList)
		{
			if (CheckTicket(ticket))
			{
				return;
			}
		}

		string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.invalid_exchange", _CurrentShopItem.name);
		if (!string.IsNullOrEmpty(text))
		{
			string[] message = text.Split(',');

			Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
			customs.Add(DialogController.selector.yes, new DialogController.Customize()
			{
				text = message[2],
				action = () =>
				{
					DialogController.setActive(false, () =>
					{
						BuyWithMetalOrGold();
					});
				}
			});
			customs.Add(DialogController.selector.no, new DialogController.Customize()
			{
				text = message[3],
				action = () =>
				{
					DialogController.setActive(false);
				}
			});

			DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
		}
	}

	/// <summary>
	/// The ticket's master param is a comma-separated list of ids. For example, param "101,205"
	/// with itemId 205 starts TradeTicket and returns true. Each entry is parsed with int.Parse.
	/// </summary>
	public bool CheckTicket(ItemBoxData ticket)
	{
		MstItem mstItem = MstItemGetter.GetItemInfo(ticket.mstId.ToString());
		string[] mstTelmerioIDs = mstItem.param.Split(',');

		foreach (string mstTelmerioID in mstTelmerioIDs)
		{
			if (_CurrentShopItem.itemId == int.Parse(mstTelmerioID))
			{
				TradeTicket(mstItem);
				return true;
			}
		}

		return false;
	}

    /// <summary>
    /// Asks for confirmation and then trades the ticket through ExecTradeItem once the dialog has
    /// closed.
    /// </summary>
    public void TradeTicket(MstItem ticket)
	{
		if (_CurrentShopItem.isLocked)
		{
			ShowLockedMessage();
		}
		else
		{
			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.TradeTicketItem", ticket.name, _CurrentShopItem.name);
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.yes, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false, () =>
						{
							ExecTradeItem(ticket);
						});
					}
				});
				customs.Add(DialogController.selector.no, new DialogController.Customize()
				{
					text = message[3],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
	}
	
	/// <summary>
	/// A mission lock takes priority and shows that mission's content, or an empty string if the
	/// mission is unknown. A nonzero limitType shows the limit message instead. When both are zero,
	/// nothing is shown.
	/// </summary>
	public void ShowLockedMessage()
    {
		if (_CurrentShopItem.unlockMissionDetailId != 0)
		{
			string unlockConditionText = string.Empty;

			Dictionary<string, MissionDetail> missionDetails = ILoadJsonUserDefault<MissionDetail>.GetInstance().GetAll();
			if( missionDetails.ContainsKey( _CurrentShopItem.unlockMissionDetailId.ToString() ) )
			{
				MissionDetail missionDetail = ILoadJsonUserDefault<MissionDetail>.GetInstance().Get(_CurrentShopItem.unlockMissionDetailId.ToString());
				unlockConditionText = missionDetail.content;
			}

			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLockedMission", unlockConditionText);
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.submit, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
		else if (_CurrentShopItem.limitType != 0)
		{
			string text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLockedLimit");
			if (!string.IsNullOrEmpty(text))
			{
				string[] message = text.Split(',');

				Dictionary<DialogController.selector, DialogController.Customize> customs = new Dictionary<DialogController.selector, DialogController.Customize>();
				customs.Add(DialogController.selector.submit, new DialogController.Customize()
				{
					text = message[2],
					action = () =>
					{
						DialogController.setActive(false);
					}
				});

				DialogController.setActive(message, customs, DialogRequestManager.Request.RequestType.message);
			}
		}
    }

	/// <summary>
	/// True for a different object with the same charaId. The != compares references, so an equal
	/// copy of the current item also counts as different.
	/// </summary>
	public bool CheckZoidList(ShopItemData item)
	{
		return (_CurrentShopItem.charaId == item.charaId && _CurrentShopItem != item);
	}
	
	/// <summary>
	/// Raises the buy mask and replaces any LoadJsons_BuyShopItem already on this object with a
	/// fresh one, so that an old result is never read. The queued callback reads _CurrentShopItem
	/// when it runs, not when it is queued.
	/// </summary>
	public void ExecBuyItem( bool set = false )
	{
		ScreenMaskController.setActive(true, _ExecBuyItemMaskKey);
		
		LoadJsons_BuyShopItem api = base.gameObject.GetComponent<LoadJsons_BuyShopItem>();
		if (api != null)
		{
			Object.Destroy(api);
		}
		api = base.gameObject.AddComponent<LoadJsons_BuyShopItem>();

		api.categoryId = _CurrentShopItem.category;
		api.shop_item_id = _CurrentShopItem.shopItemId;
		api.is_sale = _CurrentShopItem.isSale;
		if( set )
		{
			var bundleData = _CurrentShopItem.bundleData;
			api.price = bundleData.price;
			api.shopBundleId = bundleData.shopBundleId;
		}
		else
		{
			api.price = _CurrentShopItem.price;
		}
		
		QueboxCollection.createQueboxAndAddQue( _ExecBuyItemMaskKey,
							  () => { return api.isLoaded(); },
							  () => { buyItemDelegate(api, _CurrentShopItem); } );
	}
	
	/// <summary>
	/// Ticket trade request: it uses the item's own price and the parsed ticket index as
	/// exchange_item_id, and it raises no mask of its own.
	/// </summary>
	public void ExecTradeItem( MstItem ticket )
	{
		LoadJsons_BuyShopItem api = base.gameObject.GetComponent<LoadJsons_BuyShopItem>();
		if (api != null)
		{
			Object.Destroy(api);
		}
		api = base.gameObject.AddComponent<LoadJsons_BuyShopItem>();

		api.categoryId = _CurrentShopItem.category;
		api.shop_item_id = _CurrentShopItem.shopItemId;
		api.is_sale = _CurrentShopItem.isSale;
        api.price = _CurrentShopItem.price;
		api.exchange_item_id = int.Parse(ticket.index);

		QueboxCollection.createQueboxAndAddQue( _ExecBuyItemMaskKey,
							  () => { return api.isLoaded(); },
							  () => { buyItemDelegate(api, _CurrentShopItem, ticket); } );
	}
	
	/// <summary>
	/// Lowers the buy mask first. With a result, a zero status picks the success message by
	/// priority: gacha tickets, then a ticket trade, then cost type, and the profile reload starts.
	/// Without a result, data_status chooses an error message. The final dialog shows parts 0 and 1
	/// and uses part 2 as the button label.
	/// </summary>
	protected void buyItemDelegate(LoadJsons_BuyShopItem api, ShopItemData itemData, MstItem ticket = null)
	{
		ScreenMaskController.setActive(false, _ExecBuyItemMaskKey);

		string text = null;
		BuyShopItemResult result = api.getResult();
		System.Action endAction = () => { };
		if (result != null)
		{
			// With a result but a nonzero status, text stays null, so no dialog is shown, though
			// the reload below still starts.
			if (api.data_status.Equals(0))
            {
				if (result.bundleGachaTickets.Count > 0)
				{
					// The gacha draw is deferred until the completion dialog is closed; in every
					// other case endAction does nothing.
					endAction = () =>
					{
						BuySetResultGachaExecute(result.bundleGachaTickets);
					};

					text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "Lobby_Shop.SetBuyGacha_Complete", result.name);
				}
				else if (ticket != null)
				{
					text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "Lobby_Shop.TradeTicket_Complete", result.name);
				}
				else if (itemData.costType != 2)
				{
					text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "Lobby_Shop.BuyShopItem_Complete", result.name);
				}
				else
				{
					text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "Lobby_Shop.TradeItem_Complete", result.name);
				}
			}
			StartCoroutine(UpdateCorutine());
		}
		else
		{
			switch (api.data_status)
			{
				case 0:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "Lobby_Shop.BuyShopItem_Complete", _CurrentShopItem.name );
					break;
				}

				case 220001:
				{
					// When the failure is not from a ticket trade, a fixed fallback label replaces
					// the ticket name.
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.not_possess", ticket == null ? "交換アイテム" : ticket.name);
					break;
				}
					
				case 220002:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.invalid_exchange", _CurrentShopItem.name );
					break;
				}
					
				case 220003:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.item_expired", ticket == null ? "交換アイテム" : ticket.name);
					StartCoroutine(UpdateCorutine());
					break;
				}
					
				case 220004:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.have_exchange", _CurrentShopItem.name );
					break;
				}
					
				case 140004:
				case 271002:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.max_inventory" );
					break;
				}
					
				case 271001:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.max_item" );
					break;
				}
					
				case 271012:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.limit_buy_item" );
					break;
				}
					
				case 271021:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.Eror_BuyIsLocked" );
					break;
				}
					
				case 271022:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.item_not_found" );
					break;
				}
					
				case 271023:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.rare_point_shortage" );
					break;
				}
					
				case 271024:
				{
					text = Messages.get( LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.paid_point_shortage" );
					break;
				}

				case 271025:
					{
					text = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.sale_info_diff");
					string[] message = text.Split(',');

					DialogController.Customize submitCustom = new DialogController.Customize()
					{
						text = message[2],
						action = () =>
						{
							DialogController.setActive(false);
							// The mask raised here is lowered at the end of ReinitializeTelmerio
							// or ReinitializeTelmerioSet, once the refetch and reset path
							// completes.
							ScreenMaskController.setActive(true, _ResetShopTelmerioMaskKey);
							_ResetShopTelmerio = true;
							_ProcessStep = ShopTelmerioSelectStep.GetItemList;
						}
					};

					ShowDialog(new string[] { message[0], message[1] }, submitCustom, null, null);
				}
					// Returns here because this case shows its own dialog, which restarts the list
					// fetch in place of the common dialog.
					return;
				
				default:
				{
					// Any unlisted status falls back to a generic message looked up under
					// BackGroundFrame.
					text = Messages.get( LocationEntityBase<BackGroundFrame>.getInstance().transform, "ILoadJsonUserNlib.getMessage"  );
					break;
				}
			}
		}

		if (text != null)
		{
			string[] message = text.Split(',');
			
			DialogController.Customize submitCustom = new DialogController.Customize()
			{
				text = message[2],
				action = () =>
				{
					DialogController.setActive(false);

					endAction();
				}
			};

			ShowDialog(new string[] { message[0], message[1] }, submitCustom, null, null);
		}
		
	}

	/// <summary>
	/// Starts the owner profile and monster reloads, then yields each frame until both managers
	/// exist and report that they have finished.
	/// </summary>
	static IEnumerator UpdateCorutine()
	{
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		MonsterManager.Reload(false);
		while ( true )
		{
			if (
				LocationEntityBase<OwnerProfileManager>.getInstance() &&
				LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload() && 
				LocationEntityBase<MonsterManager>.getInstance() &&
				LocationEntityBase<MonsterManager>.getInstance().isFinishReload() )
			{
				break;
			}
			yield return true;
		}
		yield break;
	}
	
	void BuySetResultGachaExecute(
			List<BuyShopItemResult.BundleGachaData> tickets
		)
	{
		VirtualGachaTicketExecute( this, tickets, typeof(LLState_Lobby_ShopTelmerio) );
	}
	/// <summary>
	/// Only the first ticket is drawn. The request component is added to the Lobby object, and the
	/// wait coroutine also runs there. Returns false with no tickets, and true once the request has
	/// been set up.
	/// </summary>
	public static bool VirtualGachaTicketExecute(
				MonoBehaviour target,
				List<BuyShopItemResult.BundleGachaData> tickets,
				System.Type nextState
			)
	{
		if( tickets.Count <= 0 ) {
			return false;
		}

		LoadJsons_GachaMain gachaMain = LocationEntityBase<Lobby>.getInstance().ReAddingComponent<LoadJsons_GachaMain>();
		gachaMain.gacha_type = tickets[0].type;
		gachaMain.virtual_ticket = tickets[0].ticketId;
		// After the draw, a timed mask moves toward the gacha result state; the background goes to
		// home and the wait coroutine starts.
		gachaMain.onFinish = ( GachaMainResult unuse ) =>  
		{
			EventDelegate ed = new EventDelegate( () => 
				{
					SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation( LocationKind.home );
					LocationEntityBase<Lobby>.getInstance().StartCoroutine( VirtuialTicketGachaWait( unuse, tickets[0], nextState ) );
				}
			);
			OneTimeMaskManager.InMask( typeof( LLState_Lobby_GachaResult ), 0.3f, null, ed ) ;
		};
		
		gachaMain.onWarning = ( LoadJsons_GachaMain.DataStatus val ) =>
		{
			LoadJsons_GachaMain.WarningMessage( val );
		};

		return true;
	}

	static IEnumerator VirtuialTicketGachaWait( GachaMainResult val, BuyShopItemResult.BundleGachaData ticket, System.Type nextState )
	{
		// Waits each frame until the background change has finished, before building the result
		// state.
		while( ! SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.IsChenged ) { yield return null; }

		VirtuialTicketGachaResult( val, ticket, nextState );
	}

	/// <summary>
	/// Finds the first gacha setting whose gachaId matches the ticket's. When none matches,
	/// FirstOrDefault gives a default pair whose Value is null. The back state is set first, so the
	/// result screen returns to nextState.
	/// </summary>
	static void VirtuialTicketGachaResult( GachaMainResult val, BuyShopItemResult.BundleGachaData ticket, System.Type nextState )
	{
		int itemId = ticket.gachaId;
		KeyValuePair<string, GachaSettingData> gacha_setting = ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance().GetAll().FirstOrDefault(setting => setting.Value.gachaId == itemId);

		APEvent_Lobby_GachaResult._BeckState = nextState;
		BackGroundFrame.additive_state = new LLState_Lobby_GachaResult( val, gacha_setting.Value, false );
		APEvent_Lobby_ChildBase.changeState( typeof( LLState_Lobby_GachaResult ), true );
	}
}
