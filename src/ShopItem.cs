/*
 * Drives one row of a shop list: it fills the row's labels, icon and buy button from a
 * ShopItemData record and runs the purchase confirmation when the button is pressed.
 * SetShopItemList must run first, since it stores the record in _ShopItemData, which every later
 * method reads. A click goes from OnButtonClick to BuyItem or TradeItem according to the item's
 * cost type. Each of those compares the player's balance with the price and shows either a confirm
 * dialog or a shortfall dialog. Only the confirm button reaches execBuyItem, which passes the
 * record to the IShopListView held in ListView.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One list row per instance; it reads its ShopItemData, profile balances and localized messages,
/// and hands the actual purchase to the list view.
/// </summary>
public class ShopItem : ScrollViewItemBase
{

    /// <summary>
    /// Name of the child object that receives the click trigger in awakeControll; subclasses can
    /// override it to bind a different button.
    /// </summary>
    protected virtual string ButtonObjectName
    {
        get { return "btn_buy"; }
    }

    /// <summary>
    /// Method name bound as the click handler; the default string matches OnButtonClick below, so
    /// renaming either one means renaming both.
    /// </summary>
    protected virtual string ButtonEventName
    {
        get { return "OnButtonClick"; }
    }
	
	/// <summary>
	/// Entry point for the buy button; routes by costType to the trade flow or to one of the two
	/// buy flows.
	/// </summary>
	protected virtual void OnButtonClick()
	{
		// A row that has not yet been given data through SetShopItemList ignores clicks, before
		// any sound or dialog is triggered.
		if (_ShopItemData == null)
		{
			return;
		}
		
		SystemBase<AudioManager2>.Instance.ReqSE( "SYS_WINDOW_OPEN", "SE_Default" );
		
		// The message holds a comma-separated list of point names indexed by costType, so the list
		// needs at least costType + 1 entries; for example costType 4 reads the fifth name.
		string[] targetPointName = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.UsePointName").Split(new char[]{','});
		
		string pointName = targetPointName[_ShopItemData.costType].Trim();
		int costType = _ShopItemData.costType;
		// Cost type 2 goes to TradeItem, which checks rarePoint; cost type 4 buys against
		// paidPoint only; every other value buys against totalPaidPoint through BuyItem's default
		// argument.
		switch ( costType )
		{
		case 2:
			TradeItem(pointName);
			break;
		
		case 4:
			BuyItem(pointName, false);
			break;
			
		default:
			BuyItem(pointName);
			break;
		}
	}
	
	// 購入確認メッセージを表示する
	public void BuyItem(string point_name, bool isFree = true)
	{
		// ポイントが足りないか。
        ScreenMaskController.setActive(true,MaskKey);
		// isFree picks the balance: false reads paidPoint, true (the default) reads
		// totalPaidPoint.
		int point = ( isFree == false )
					? ParameterUserProfile.OwnerProfile.paidPoint
					: ParameterUserProfile.OwnerProfile.totalPaidPoint;
		// An equal balance is enough; with a price of 100, a balance of exactly 100 takes the
		// confirm branch.
		if ( point >= _ShopItemData.price )
		{
			// アイテム情報
			string item_information;
			// When both category and itemCategory are 3, the displayed name comes from the
			// WeaponStatus record keyed by itemId as a string instead of from the shop record's
			// own name.
			if ( _ShopItemData.category == 3 && _ShopItemData.itemCategory == 3 )
			{
				WeaponStatus ws = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_ShopItemData.itemId.ToString());
				item_information = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Event_Select_BuyItem",
					_ShopItemData.price.ToString(), ws.Name, point_name);
			}
			else
			{
				item_information = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Event_Select_BuyItem",
					_ShopItemData.price.ToString(), _ShopItemData.name, point_name);
			}
			// The screen mask switched on above is only switched off by a dialog button, so the
			// dialog must be shown for the mask to be released.
			if ( !string.IsNullOrEmpty(item_information) )
            {
				// The localized text is split on commas; the whole array goes to the dialog, and
				// elements 2 and 3 become the labels of the two buttons, so the message needs at
				// least four parts.
				string[] buy_message = item_information.Split(new char[]{','});
				Dictionary<DialogController.selector, DialogController.Customize> dicBuy 
						= new Dictionary<DialogController.selector, DialogController.Customize>();
				// The confirm button releases the mask first, then closes the dialog, and only
				// starts the purchase in the close callback, so execBuyItem never runs while the
				// dialog is still open.
				dicBuy.Add(DialogController.selector.SELECT0, new DialogController.Customize(){text=buy_message[2], action =()=> {
	                ScreenMaskController.setActive(false,MaskKey);
					DialogController.setActive(false, ()=>{
						execBuyItem();
					});
				}});
                // The cancel button only releases the mask and closes the dialog; nothing is
                // bought.
                dicBuy.Add(DialogController.selector.SELECT1, new DialogController.Customize(){ text=buy_message[3], action =()=> {
                    ScreenMaskController.setActive(false,MaskKey);
                    DialogController.setActive(false, null);
                }});
                
                DialogController.setActive(buy_message, dicBuy, DialogRequestManager.Request.RequestType.message); 
			}
		}
		else
		{
			// ポイントが足りない。
			string point_short = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.Eror_BuyStoneOnNotEnough",
				point_name);
            // The shortfall message is split and laid out the same way as the confirm message:
            // parts 2 and 3 label the two buttons.
            if (!string.IsNullOrEmpty (point_short)) {

				string[] buy_message = point_short.Split(new char[]{','});
				Dictionary<DialogController.selector, DialogController.Customize> dicBuy 
						= new Dictionary<DialogController.selector, DialogController.Customize>();
				// Accepting the shortfall dialog closes it and then switches the lobby to the
				// LLState_Purchase state; the change happens in the close callback, after the
				// dialog is gone.
				dicBuy.Add(DialogController.selector.SELECT0, new DialogController.Customize(){text=buy_message[2], action =()=> {
	                ScreenMaskController.setActive(false,MaskKey);
					DialogController.setActive(false, ()=>{
						APEvent_Lobby_ChildBase.changeState(typeof(LLState_Purchase), true);
					});
				}});
                // Declining only clears the mask and the dialog, leaving the shop as it was.
                dicBuy.Add(DialogController.selector.SELECT1, new DialogController.Customize(){ text=buy_message[3], action =()=> {
                    ScreenMaskController.setActive(false,MaskKey);
                    DialogController.setActive(false, null);
                }});
                
                DialogController.setActive(buy_message, dicBuy, DialogRequestManager.Request.RequestType.message);
            }
		}
	}
	
	// 購入確認メッセージを表示する
	public void TradeItem(string point_name)
	{
		// ポイントが足りないか。
		if ( ParameterUserProfile.OwnerProfile.rarePoint < _ShopItemData.price )
		{
			//授与ポイントが足りない。
			string point_short = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "LoadJsons_BuyShopItem.cost_short",
				point_name);
            // Unlike BuyItem, the trade flow never raises the screen mask, so none of its buttons
            // touch MaskKey.
            if (!string.IsNullOrEmpty(point_short))
			{
				// The shortfall text needs at least three comma-separated parts, because part 2
				// labels the single button.
				string[] point_short_message = point_short.Split(new char[]{','});
				
				Dictionary<DialogController.selector, DialogController.Customize> dicBuy 
						= new Dictionary<DialogController.selector, DialogController.Customize>();
                // The shortfall dialog has one button, SELECT2, and it only closes the dialog.
                dicBuy.Add(DialogController.selector.SELECT2, new DialogController.Customize()
				{
					text   = point_short_message[2],
					action = () =>
					{
						DialogController.setActive(false, null);
					}
				});
				// The full split array goes to the dialog together with the button table, as in
				// the other dialogs.
				DialogController.setActive(point_short_message, dicBuy, DialogRequestManager.Request.RequestType.message);
			}
		}
		else
		{
			// 交換確認メッセージを表示
			string trade_message;
			// Same name rule as BuyItem: category 3 with itemCategory 3 takes the name from
			// WeaponStatus.
			if ( _ShopItemData.category == 3 && _ShopItemData.itemCategory == 3 )
			{
			WeaponStatus ws = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(_ShopItemData.itemId.ToString());
				trade_message = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.TradeItem",
						_ShopItemData.price.ToString(), ws.Name, point_name);
			}
			else
			{
				trade_message = Messages.get(LocationEntityBase<Lobby_Shop>.getInstance().transform, "APEvent_Lobby_Shop.TradeItem",
						_ShopItemData.price.ToString(), _ShopItemData.name, point_name);
			}
            if (!string.IsNullOrEmpty (trade_message)) {

				string[] buy_message = trade_message.Split(new char[]{','});
				Dictionary<DialogController.selector, DialogController.Customize> dicBuy 
						= new Dictionary<DialogController.selector, DialogController.Customize>();
				// Confirming a trade closes the dialog and then runs the same execBuyItem path as
				// a purchase; the list view decides what happens from the stored record.
				dicBuy.Add(DialogController.selector.SELECT0, new DialogController.Customize(){text=buy_message[2], action =()=> {
					DialogController.setActive(false, ()=>{
                        execBuyItem();
					});
				}});
                // Cancelling a trade only closes the dialog.
                dicBuy.Add(DialogController.selector.SELECT1, new DialogController.Customize(){ text=buy_message[3], action =()=> {
                    DialogController.setActive(false, null);
                }});
                
                DialogController.setActive(buy_message, dicBuy, DialogRequestManager.Request.RequestType.message);
            }
		}
	}
	
	/// <summary>
	/// Set by the owning list; execBuyItem calls through it, so it must be assigned before a
	/// confirm button can be pressed.
	/// </summary>
	private IShopListView _ListView;
	public IShopListView ListView
	{
		set
		{
			_ListView = value;
		}
		get
		{
			return _ListView;
		}
	}

	/// <summary>
	/// One key both shows and hides the screen mask in BuyItem, so every hide call must use this
	/// same value to pair with the show.
	/// </summary>
	private const string MaskKey = "ExecBuyItem";
	
	// 登録時に具体的な情報を引き継いでいくための領域
	private ShopItemData _ShopItemData;
	
	// リスト設定
	public void SetShopItemList(ShopItemData data)
	{
		// Stored first because every helper called below, and the click handlers later, read this
		// field rather than a parameter.
		_ShopItemData = data;
		
		// タイトルを入れる。
		setLabel("parts_name",_ShopItemData.name);
		
		// The category cast picks the layout; a category with no case here only gets the name
		// label, and still goes through the sold-out and price updates at the end.
		switch ( ( ShopItemData.ShopItemCategory )_ShopItemData.category )
		{
		case ShopItemData.ShopItemCategory.Telmerio:
		case ShopItemData.ShopItemCategory.TelmerioSkin:
			// アイコンを設定する
			SetIconSprite(UtilityUI.UIAssetKind.Icon, "UI_parts_item_icon/UI_parts_item_icon_noframe/icon", _ShopItemData.iconName);
			
			// 説明文を入れる。
			setLabel("text_01",_ShopItemData.description);
			
			// 料金を設定する
			setLabel("num",_ShopItemData.price);
			break;
		
		// Time-sale rows choose their layout by itemCategory instead of category; see
		// UpdateSaleItemUI.
		case ShopItemData.ShopItemCategory.TimeSale:
			UpdateSaleItemUI();
			break;
		
		// These categories take their icon from the Item atlas instead of the Icon atlas used
		// above.
		case ShopItemData.ShopItemCategory.Ticket:
		case ShopItemData.ShopItemCategory.Point:
		case ShopItemData.ShopItemCategory.Repair:
		case ShopItemData.ShopItemCategory.BPCharge:
		case ShopItemData.ShopItemCategory.SubPilot:
			// アイコンを設定する
			SetIconSprite(UtilityUI.UIAssetKind.Item, "UI_parts_item_icon/UI_parts_item_icon_noframe/icon", _ShopItemData.iconName);
			
			// 説明文を入れる。
			setLabel("text_01",_ShopItemData.description);
			// Zero means no deadline label; any other value is counted as seconds from the current
			// moment.
			if(_ShopItemData.remainingSeconds!=0)
			{

				// The deadline is local time now plus the remaining seconds; for example 5400
				// seconds read at 10:00 shows 11:30 on the same day in the format below.
				TimeSpan ts = new TimeSpan( 0, 0,_ShopItemData.remainingSeconds);
				DateTime time = DateTime.Now.Add(ts);  
				string timeStr=time.ToString("yyyy年M月d日　HH:mmまで");
				setLabel("Label_limit", timeStr);
			}
			// Puts the limit text on the buy button; CheckSoldOut runs afterwards and replaces
			// that text whenever limitCount is nonzero.
			LayoutShopBuyButton(_ShopItemData);
			break;
		}
		
		// SOLD OUT チェック
		CheckSoldOut();
		// その他情報更新
		UpdateUIByPrice();
	}
	
	/// <summary>
	/// Lays out a time-sale row by itemCategory; the Parts case fills this row's own object through
	/// the parts-detail layout instead of setting an icon.
	/// </summary>
	private void UpdateSaleItemUI()
	{
		setLabel("parts_name", _ShopItemData.name);
		// Each case sets its icon from a different atlas kind: Icon for Zoid and Skin, Item for
		// the grouped cases, and SubPilotSkillIcon for SubPilot.
		switch ( (ShopItemData.ItemCategory)_ShopItemData.itemCategory )
		{
		case ShopItemData.ItemCategory.Zoid:
		case ShopItemData.ItemCategory.Skin:
			SetIconSprite( UtilityUI.UIAssetKind.Icon, "UI_parts_item_icon/UI_parts_item_icon_noframe/icon", _ShopItemData.iconName ); // アイコンを設定する
			setLabel( "text_01", _ShopItemData.description ); // 説明文を入れる。
			break;
		
		case ShopItemData.ItemCategory.Parts:
			// パーツ記載
			PartsDetailSetup( this.gameObject, _ShopItemData );
			break;
		
		case ShopItemData.ItemCategory.Ticket:
		case ShopItemData.ItemCategory.Metal:
		case ShopItemData.ItemCategory.Item:
		case ShopItemData.ItemCategory.BPCharge:
		case ShopItemData.ItemCategory.Memory:
			setLabel( "text_01", _ShopItemData.description ); // 説明文を入れる。
			// アイコンを設定する
			SetIconSprite( UtilityUI.UIAssetKind.Item, "UI_parts_item_icon/UI_parts_item_icon_noframe/icon", _ShopItemData.iconName );
			break;
		
		case ShopItemData.ItemCategory.SubPilot:
			setLabel( "text_01", _ShopItemData.description ); // 説明文を入れる。
			// アイコンを設定する
			SetIconSprite( UtilityUI.UIAssetKind.SubPilotSkillIcon, "UI_parts_item_icon/UI_parts_item_icon_noframe/icon", _ShopItemData.iconName );
			break;
		}
	}
	
	// アイコンのImageを変更する
	public void SetIconSprite(UtilityUI.UIAssetKind kind, string path, string iconName)
	{
		// The path is not checked; if it is missing, the calls below throw.
		Transform tr_icon = this.transform.Find(path);
		UISprite sprite = tr_icon.GetComponent<UISprite>();		
		// The atlas is swapped as well as the sprite name, because the same icon object shows
		// sprites from different atlases depending on kind.
		UIAtlas atlas = UtilityUI.GetAtlas( kind );
		sprite.atlas = atlas;
        sprite.spriteName = iconName;
		
		// アイコン要素に付加された Button Sprite を削除
		UtilityUI.RemoveButtonInChildren(tr_icon.GetParent());
	}
	
	/// <summary>
	/// Turns the buy button on or off from the remaining and limit counts, and writes the count
	/// into its label when a limit exists.
	/// </summary>
	void CheckSoldOut()
	{
		// limitCount 0 means no purchase limit, so the button stays enabled even when
		// remainingCount is 0; with limitCount 3 and remainingCount 0 it is disabled.
		if (_ShopItemData.remainingCount == 0 && _ShopItemData.limitCount != 0)
		{
			// Every UIButton component on btn_buy is changed, not only the first, so stacked
			// button components stay in step.
			UIButton[] btnArray1 = this.transform.Find("btn_buy").GetComponents<UIButton>();
			foreach (var item in btnArray1)
			{
				item.isEnabled = false;
			}
		}
		else
		{
			UIButton[] btnArray2 = this.transform.Find("btn_buy").GetComponents<UIButton>();
			foreach (var item in btnArray2)
			{
				item.isEnabled = true;
			}
		}
		// Rows without a limit keep the label text set elsewhere; limited rows show remainingCount
		// and limitCount, for example 2 and 5 for the {0}/{1} template.
		if (_ShopItemData.limitCount != 0)
		{
			Transform tr_btn_Buy = this.transform.Find("btn_buy/Label");
			if (tr_btn_Buy != null)
			{
				tr_btn_Buy.GetComponent<UILabel>().text = "購入({0}/{1})".Replacement(_ShopItemData.remainingCount, _ShopItemData.limitCount);
			}
		}
	}
	
	/// <summary>
	/// ボタン横のポイント表示をCostTypeにあわせて調整する
	/// </summary>
	void UpdateUIByPrice()
	{
		// 通常表示と無料表示の２種類あるので選択
		Transform tr_point_base = this.transform.Find("point_base_compensation");
		// The row has two price displays and only one is shown: point_base_compensation for cost
		// type 4 and point_base for all others. Either may be missing and is then skipped.
		Transform tr_base = this.transform.Find("point_base");
		
		// Both branches write the same price into the visible display's num label, so only which
		// container is active differs.
		if ( _ShopItemData.costType == 4 )
		{
			if (tr_base)
			{
				tr_base.SetActive(false);
			}
			
			if (tr_point_base)
			{
				tr_point_base.SetActive(true);
				tr_point_base.GetComponentFromTarget<UILabel>("num").text = _ShopItemData.price.ToString();
			}
		}
		else
		{
			if (tr_point_base)
			{
				tr_point_base.SetActive(false);
			}
			
			if (tr_base)
			{
				tr_base.SetActive(true);
				tr_base.GetComponentFromTarget<UILabel>("num").text = _ShopItemData.price.ToString();
			}
		}
		
		// The currency icon under point_base is updated even while point_base is hidden for cost
		// type 4.
		Transform tr_currency = this.transform.Find("point_base/currency");
		if (tr_currency != null)
		{
			UISprite us = tr_currency.GetComponent<UISprite>();
			// Cost type 2 shows header_icon_currency; every other cost type shows
			// header_icon_charges.
			if (_ShopItemData.costType.Equals(2))
			{
				us.spriteName = "header_icon_currency";
			}
			else
			{
				us.spriteName = "header_icon_charges";
			}
		}
	}

	/// <summary>
	/// パーツ説明レイアウトを使用して表示します。
	/// </summary>
	/// <param name="partsDetail">パーツ説明レイアウトになるゲームオブジェクト</param>
	/// <param name="sil">ハンガーページ情報</param>
	private void PartsDetailSetup( GameObject partsDetail, ShopItemData sil )
	{
		// Fills the parts-detail layout under partsDetail from the WeaponStatus record keyed by
		// sil.itemId, showing values at level 1.
		if ( partsDetail == null || sil == null )
		{
			return;
		}
		
		// パーツ名称
		WeaponStatus ws = ILoadJsonUserDefault<WeaponStatus>.GetInstance().Get(sil.itemId.ToString());
		// The record from the lookup is used without a null check, so the itemId must have a
		// WeaponStatus entry.
		partsDetail.FindComponent<UILabel>("parts_name").text = ws.Name;
		// Lv
		partsDetail.FindComponent<UILabel>("Lv/Lv_num").text = "1";
		// EX
		partsDetail.FindGameObject("EX").SetActive( false );
		
		// The note label is optional in the layout; when it is absent the suitability text is
		// skipped.
		var label_note = partsDetail.GetComponentFromTarget<UILabel>("Label_note", false);
		if (label_note)
		{
			label_note.text = ws.AppropriateText ;// WeaponStatusの適正説明を入れる。
		}

		// 装備カテゴリ
		UISprite equipProhibited = partsDetail.FindComponent<UISprite>("set_up_icon");
		equipProhibited.spriteName = UtilityGame.GetEquipTypeSpriteName( ws.EquipType, 1 );
		
		// 画像	
		Transform iconTransform = partsDetail.transform.Find("UI_parts_item_icon/UI_parts_item_icon_noframe/icon");
		// The icon id comes from int.Parse on ws.index, which throws if that field is not a whole
		// number.
		SetWPSprite(iconTransform.gameObject, int.Parse(ws.index), ws.IconName);

		// The icon's UIButton components are disabled through enabled, and UIButtonScale is
		// disabled as well, so the icon in this row does not act as a button.
		UIButton[] btnArray = partsDetail.transform.Find("UI_parts_item_icon/UI_parts_item_icon_noframe").GetComponents<UIButton>();
		foreach (var item in btnArray)
		{
			item.enabled = false;
		}
		UIButtonScale btnScale = partsDetail.transform.Find("UI_parts_item_icon/UI_parts_item_icon_noframe").GetComponent<UIButtonScale>();
		btnScale.enabled = false;

		// レアリティ
		UISprite rare = partsDetail.FindComponent<UISprite>("rarity_icon");
		rare.spriteName = UtilityGame.GetEquipRareSpriteName( ws.Rare );
		
		// Shared number format for the attack rows, filled below with the highest attack value and
		// the magazine count.
		string textFormat = Messages.get(LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.attack_mul_bullet").Trim();
		Transform tr_attack_mul_bullet = partsDetail.transform.Find("text_05");
		// Others and DashRam fill only four rows, so the fifth row is hidden for them; every other
		// display type shows it.
		if ( ws.DispType == DispType.Others || ws.DispType == DispType.DashRam )
		{
			tr_attack_mul_bullet.SetActive(false);
		}
		else
		{
			tr_attack_mul_bullet.SetActive(true);
		}
		// The three attack values are computed with level argument 1.
		int attack = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.Attack, 1, ws);
		int attackTelmerio = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.AttackTelmerio, 1, ws);
		int attackBase = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.AttackBase, 1, ws);
		// attackMaxForText is the largest of the three; for example 120, 150 and 90 give 150.
		int attackMaxForText = MyMath.Max(attack, MyMath.Max(attackTelmerio, attackBase));
		int magazine = ws.FiringCount;
		
		// Each branch loads its own comma-separated row titles; titles 0 to 4 go to text_01 to
		// text_05, so a five-row type needs five parts and a four-row type needs four.
		if (ws.DispType == DispType.Melee) // 剣
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Melee").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			// string.Format fills the shared format with the attack maximum and FiringCount;
			// DashRam below uses Replacement for the same purpose.
			partsDetail.FindComponent<UILabel>("text_01/num").text = string.Format(textFormat, attackMaxForText, magazine);

			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost, 
			                                                                                           0, ws).ToString();

			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.FiringRange.ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = ws.ReloadTime.ToString()
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");

			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if (ws.DispType == DispType.Bullet) // ライフル。チェンガン
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Bullet").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = string.Format(textFormat, attackMaxForText, magazine);
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.BulletCount, 
			                                                                                           1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.FiringRange.ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = ws.ReloadTime.ToString()
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");

			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if (ws.DispType == DispType.Energy) // ビーム、レーザー
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Energy").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = string.Format(textFormat, attackMaxForText, magazine);
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost, 
			                                                                                           1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.FiringRange.ToString();
			
			// An Energy part with a MovingForce of 0 shows reload time in the fourth row; a
			// nonzero MovingForce replaces that row with the add_speed title and its MovingForce
			// value.
			if (ws.MovingForce == 0)
			{
				partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
				partsDetail.FindComponent<UILabel>("text_04/num").text = ws.ReloadTime.ToString()
						+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");
			}
			else
			{
				partsDetail.FindComponent<UILabel>("text_04").text = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
					"PartsDetail.add_speed"); // 加速力
				partsDetail.FindComponent<UILabel>("text_04/num").text = ws.MovingForce.ToString();
			}
			
			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if ( ws.DispType == DispType.Reinforce ) // 盾
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Reinforce").Split(new Char[]{','});
			// The Reinforce layout shows HP, EN, attack, defense and equip cost, and uses no
			// shared attack format.
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.HP,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EN, 1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.Attack,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.Defense,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 1, ws).ToString();
		}
		else if ( ws.DispType == DispType.Others ) // その他
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Others").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			// Speed uses CalcPartStatusF, the one call here that is not CalcPartStatus, and its
			// result is printed with default ToString.
			partsDetail.FindComponent<UILabel>("text_01/num").text = StatusCalculation.CalcPartStatusF(StatusCalculation.StatusKind.Speed,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EnergyRecovery,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 1, ws).ToString();
		}
		else if (ws.DispType == DispType.Repair)
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Repair").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.AttackTelmerio, 
			                                                                                          1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EnergyRecovery,
			                                                                                    1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.FiringRange.ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 
			                                                                                           1, ws).ToString();
		}
		else if (ws.DispType == DispType.Range)
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
			                                "PartsDetail.Range").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = string.Format(textFormat, attackMaxForText, magazine);
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost,
			                                                                                    0, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.FiringRange.ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = ws.ReloadTime.ToString()
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");
			
			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if (ws.DispType == DispType.MultiEnergy)
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
			                                "PartsDetail.MultiEnergy").Split(new Char[]{','});
			
			// MultiEnergy reuses the attack format for the second row as well, filling it with the
			// EN cost and the magazine count.
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = string.Format(textFormat, attackMaxForText, magazine);
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = string.Format(textFormat, StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost,
			                                                                                    1, ws), magazine);
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.FiringRange.ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = ws.ReloadTime.ToString()
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");
			
			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if (ws.DispType == DispType.MoveShield) // 移動型シールド
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.MoveShield").Split(new Char[]{','});
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			partsDetail.FindComponent<UILabel>("text_01/num").text = string.Format(textFormat, attackMaxForText, magazine);
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost, 
			                                                                                           1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.DurationCost.ToString()
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.perSec");
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = ws.FiringRange.ToString();
			
			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if (ws.DispType == DispType.Stealth)
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
				"PartsDetail.Stealth").Split(new Char[]{','});
			
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			// LifeTime and CoolTime are joined straight to the seconds suffix by string
			// concatenation, without an explicit ToString.
			partsDetail.FindComponent<UILabel>("text_01/num").text = ws.LifeTime
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.ENCost, 
			                                                                                           1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.Defense, 
			                                                                                           1, ws).ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = ws.CoolTime
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");
			
			partsDetail.FindComponent<UILabel>("text_05").text = syoukai[4].Trim();
			partsDetail.FindComponent<UILabel>("text_05/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
		else if (ws.DispType == DispType.DashRam)
		{
			// テキスト調整
			string[] syoukai = Messages.get( LocationEntityBase<Lobby>.getInstance().transform,
			                                "PartsDetail.DashRam").Split(new Char[]{','});
			
			partsDetail.FindComponent<UILabel>("text_01").text = syoukai[0].Trim();
			// The fifth row is hidden for DashRam by the DispType check above, so only four rows
			// are filled here.
			partsDetail.FindComponent<UILabel>("text_01/num").text = textFormat.Replacement(attackMaxForText, magazine);
			
			partsDetail.FindComponent<UILabel>("text_02").text = syoukai[1].Trim();
			partsDetail.FindComponent<UILabel>("text_02/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.LifeTime, 
			                                                                                           1, ws).ToString()
					+ Messages.get( LocationEntityBase<Lobby>.getInstance().transform, "PartsDetail.sec_time");
			
			partsDetail.FindComponent<UILabel>("text_03").text = syoukai[2].Trim();
			partsDetail.FindComponent<UILabel>("text_03/num").text = ws.Cost.ToString();
			
			partsDetail.FindComponent<UILabel>("text_04").text = syoukai[3].Trim();
			partsDetail.FindComponent<UILabel>("text_04/num").text = StatusCalculation.CalcPartStatus(StatusCalculation.StatusKind.EquipCost, 0, ws).ToString();
		}
	}
	
	// ウエポン用
	public static void SetWPSprite( GameObject target, int id, string value )
	{
		// Only id decides the sprite; it is set through UtilityUI.SetPartsIcon.
		UISprite sprite = target.GetComponent<UISprite>();
		UtilityUI.SetPartsIcon( sprite, id );
	}
	
	/// <summary>
	/// Writes the limit text onto the buy button for limited items, using whichever shop location
	/// instance is active for its message lookup.
	/// </summary>
	public void LayoutShopBuyButton(ShopItemData data)
	{
		// limitType 0 leaves the button label unchanged, and so does a layout that has no
		// btn_buy/Label.
		if(data.limitType==0) return;
		var label_btn_buy =this.gameObject.FindComponent<UILabel>("btn_buy/Label");
		if(label_btn_buy==null) return;
		// Looks first for the Lobby_ShopItem instance, then Lobby_ShopItemRecovery; if neither
		// exists, the label is not changed.
		Transform tr = LocationEntityBase<Lobby_ShopItem>.getInstance() != null ?
					   LocationEntityBase<Lobby_ShopItem>.getInstance().transform : 
					   LocationEntityBase<Lobby_ShopItemRecovery>.getInstance() != null ?
					   LocationEntityBase<Lobby_ShopItemRecovery>.getInstance().transform : null;
		if(tr==null) return;
		label_btn_buy.text = Messages.get(tr, "LayoutShopBuyButton");
		// The remaining/limit pair is appended to the localized text, for example 1 and 3 add
		// (1/3).
		label_btn_buy.text += "({0}/{1})".Replacement(data.remainingCount, data.limitCount);
	}
	
	
	/// <summary>
	/// Runs only from a confirm button's close callback; it hands the stored record to the list
	/// view, so ListView must have been set.
	/// </summary>
	protected void execBuyItem()
	{
		_ListView.ExecBuyItem( _ShopItemData );
	}
	
	#region MonoBehaviour
	/// <summary>
	/// Binds the click trigger when the component wakes, using the overridable object and method
	/// names, so subclasses can redirect the click before any data is set.
	/// </summary>
	protected override void awakeControll()
	{
		// ボタンイベント設定
		setEventTrigger( ButtonObjectName, ButtonEventName );
	}
	#endregion
}
