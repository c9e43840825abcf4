/*
 * Drives one row of the item box list: SetItemBoxData fills the row's labels from the item's
 * master record, sets up the text_01 area by category, and loads the icon asynchronously. A button
 * click leads to UseItem, where master category "50" switches to the shop state and any other item
 * gets a confirm dialog whose OK closes it and then calls execUseItem. Master category "2" starts
 * a gacha request under a screen mask keyed by maskKey, and its result passes through
 * ItemGachaResult to ChangeGachaResult, which clears the mask, reloads the list and opens the
 * gacha result state; a warning clears the same mask. Every other item is handed to
 * listView.ExecUseItem.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OtherItem : ScrollViewItemBase {

	protected ItemBoxData itemBoxData = null;
	protected MstItem mstItemData = null;
	protected IOtherListView listView = null;

	/// <summary>
	/// Subclasses can override the child button name and the handler name that awakeControll wires
	/// together.
	/// </summary>
	protected virtual string ButtonObjectName { get { return "btn_use"; } }

	protected virtual string ButtonEventName { get { return "OnButtonClick"; } }

	public IOtherListView ListView { 
		get { 
			return this.listView;
		}
		set { 
			this.listView = value;
		} 
	}

	protected override void awakeControll()
	{
		setEventTrigger(ButtonObjectName, ButtonEventName);
	}

	protected virtual void OnButtonClick()
	{
		// Clicks that arrive before SetItemBoxData has run are ignored.
		if(itemBoxData == null) return;

		UseItem();
	}

	public void SetItemBoxData(ItemBoxData data)
	{   
		itemBoxData = data;

		// The master record is looked up by mstId as a string, and the code below reads its name,
		// caption, param, limitTime and img.
		mstItemData = ILoadJsonUserDefault<MstItem>.GetInstance().Get(itemBoxData.mstId.ToString());
		
		Transform trans = transform.Find("parts_name");
		if(trans != null)
		{
			trans.GetComponent<UILabel>().text = mstItemData.name;
		}
		trans = transform.Find("UI_parts_item_icon/UI_parts_item_icon_noframe");
		if(trans != null)
		{
			// Turns off the icon's button and scale effect so the icon itself gives no touch
			// feedback.
			trans.GetComponent<UIButton>().enabled = false;
			trans.GetComponent<UIButtonScale>().enabled = false;
		}
		trans = transform.Find("text_02/text");
		if(trans != null)
		{
			trans.GetComponent<UILabel>().text = mstItemData.caption;
		}
		trans = transform.Find("possession_base/num");
		if(trans != null)
		{
			trans.GetComponent<UILabel>().text = this.itemBoxData.num.ToString();
		}
		trans = transform.Find("UI_parts_item_icon/UI_parts_item_icon_noframe/icon");
		if(trans != null)
		{
			StartCoroutine(getItemSprite(trans.gameObject));
		}
		// This switch uses the box entry's integer category, while UseItem and execUseItem test
		// the master record's string category.
		switch(this.itemBoxData.category)
		{
		case 1:
		{
			
			trans = transform.Find("text_01/num");
			if(trans != null)
			{
				// param is a count of hours, multiplied by 3600 into seconds, and only whole days
				// are shown: "72" gives 259200 seconds and 3 days, while "36" gives 1 day.
				TimeSpan temp = TimeSpan.FromSeconds(int.Parse(mstItemData.param) * 3600); 
				trans.GetComponent<UILabel>().text = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "APEvent_Lobby_Other.ItemPeriod", temp.Days);
			}
			break;
		}
		case 2:
		{
			trans = transform.Find("text_01/num");
			if(trans != null)
			{
				TimeSpan temp = TimeSpan.FromSeconds(int.Parse(mstItemData.param) * 3600); 
				trans.GetComponent<UILabel>().text = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "APEvent_Lobby_Other.ItemPeriod", temp.Days);
			}
			break;
		}
		case 10:
		// These categories hide the number label.
		case 20:
		{
			trans = transform.Find("text_01/num");
			if(trans != null)
			{
				trans.gameObject.SetActive(false);
			}
			break;
		}
		case 30:
		case 40:
		// Categories 30 and 40 and any category not listed write the caption into text_01; 50
		// still goes to its own case below even though it is written after default.
		default:
		{
			trans = transform.Find("text_01");
			if(trans != null)
			{
				trans.GetComponent<UILabel>().text = mstItemData.caption;
			}
			break;
		}
		case 50:
		{
			trans = transform.Find("text_01/num");
			if(trans != null)
			{
				DateTime dt;
				// If limitTime fails to parse, dt is left as DateTime.MinValue and that date is
				// shown.
				DateTime.TryParse(mstItemData.limitTime, out dt );
				trans.GetComponent<UILabel>().text = dt.ToString("yyyy年MM月dd日 HH時mm分まで");
			}
			trans = transform.Find("text_02/text");
			if(trans != null)
			{
				trans.GetComponent<UILabel>().text = mstItemData.caption;
			}
			break;
		}
		}
	}

	public void UseItem()
	{
		if(mstItemData.category == "50")
		{
			APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_ShopTelmerio), true);
			return;
		}

		string str = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "APEvent_Lobby_Other.Event_Select_UseItem", mstItemData.name);

		if(string.IsNullOrEmpty(str) == false)
		{
			// The text is split on '|' and the whole array goes to the dialog, with parts 2 and 3
			// as the OK and Cancel texts, so it needs at least four parts.
			string[] elements = str.Split('|');

			DialogController.setActive(
				elements,
				new Dictionary<DialogController.selector,DialogController.Customize>{
					{
						DialogController.selector.OK, 
						new DialogController.Customize{
							text = elements[2], 
							action = () => {
								DialogController.setActive(false, () => {
									// Runs only from the close callback, after the dialog has
									// finished closing.
									execUseItem();
								});
							}
						}
					},
					{
						DialogController.selector.CANCEL, 
						new DialogController.Customize{
							text = elements[3],
							action = () => {
								DialogController.setActive(false, null);
							}
						}
					},
				},
				DialogRequestManager.Request.RequestType.message
				);
		}
	}

	static System.Action dkr = null;

	/// <summary>
	/// The same key is set in execUseItem and cleared in ChangeGachaResult and Event_Warning, so
	/// all three must match.
	/// </summary>
	private string maskKey = "OtherItem.ContainerTicket";

	protected void execUseItem()
	{
		if(mstItemData.category == "2")
		{
			// The mask is cleared with the same key in ChangeGachaResult or Event_Warning.
			ScreenMaskController.setActive(true, maskKey);
			LoadJsons_GachaMain lm = this.gameObject.ReAddingComponent<LoadJsons_GachaMain>();
			lm.gacha_type = 3;
			// The master index is parsed as the container number for the request.
			lm.container_num = int.Parse(mstItemData.index);
			lm.onFinish = (val) => {
				ItemGachaResult(val);
			};
			lm.onWarning = Event_Warning;
			//この間は通信が終わるまで待つ
		}
		else
		{
			this.listView.ExecUseItem(itemBoxData);
		}
	}

	private void ItemGachaResult(GachaMainResult val)
	{
		System.Action cb = () => {
			// The delegate names ChangeGachaResult and carries val as its first parameter, and it
			// is handed to OneTimeMaskManager.InMask with the gacha result state.
			EventDelegate e = new EventDelegate(this, "ChangeGachaResult");
			e.parameters[0].value = val;
			OneTimeMaskManager.InMask(typeof(LLState_Lobby_GachaResult), 0f, null, e);
		};

		if(val.otherParam.IsNullOrEmpty() == false)
		{
			// otherParam is in seconds and only whole days are shown: "172800" gives 2.
			TimeSpan temp = TimeSpan.FromSeconds(int.Parse(val.otherParam)); 
			string str = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "APEvent_Lobby_Other.UseItem_Complete1", temp.Days);
			string[] mesData = str.Split(',');
			DialogController.setActive(
				mesData[0], mesData[1],
				new Dictionary<DialogController.selector, DialogController.Customize>{
					{
						DialogController.selector.DETERMINATION, 
						new DialogController.Customize{
							text = mesData[2], 
							action = () => {
								DialogController.setActive(false, () => {
									cb();
								});
							}
						}
					}
				}
			);
		}
		else
		{
			cb();
		}
	}

	private void ChangeGachaResult(GachaMainResult val)
	{
		ScreenMaskController.setActive(false, maskKey);

		//使用したアイテムから、参照するガチャ情報を絞り込む
		int itemId = int.Parse(mstItemData.index);
		// Takes the first gacha setting whose itemId equals this item's index; if none matches,
		// the default pair is used and its null Value is passed to the result state.
		KeyValuePair<string, GachaSettingData> gachaSetting = ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>.GetInstance().GetAll()
			.FirstOrDefault(setting => setting.Value.itemId == itemId);

		this.ListView.Reload();
		
		// The result screen is told to return to the ticket state afterwards.
		APEvent_Lobby_GachaResult._BeckState = typeof(LLState_Lobby_OtherTicket);
		BackGroundFrame.additive_state = new LLState_Lobby_GachaResult(val, gachaSetting.Value, false);
		APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_GachaResult), true);
	}
	
	private void Event_Warning(LoadJsons_GachaMain.DataStatus status)
	{
		ScreenMaskController.setActive(false, maskKey);
		LoadJsons_GachaMain.WarningMessage(status);
	}
	
	public IEnumerator getItemSprite(GameObject sprite)
	{
		FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();
		// The atlas load runs as a coroutine on the Lobby entity, and the loop below checks
		// loader.isLoaded once per frame until it is set.
		LocationEntityBase<Lobby>.getInstance().StartCoroutine(loader.loadAsyncIfExists("MenuIcon", "TELMERIO_ItemIcon", false, false, null));

		//アトラスのロードが終わるまで待つ
		TryLoop loop = new TryLoop()
			.setMethod(
				() => {return !loader.isLoaded;}
			);
		
		while(loop.Next())
		{
			yield return true;
		}

		UISprite sp = sprite.GetComponent<UISprite>();
		// Adds a UISprite when the icon object has none, so the atlas and sprite name can always
		// be assigned.
		if(sp == null) sp = sprite.gameObject.AddComponent<UISprite>();
		sp.atlas = PrefabCollection.Instantiate<UIAtlas>(loader.LoadAsyncResult, sp);
		sp.spriteName = mstItemData.img;
		sp.gameObject.AddComponent<DestroyEventTrigger>();
		yield break;
	}
}
