/*
 * Builds a scrolling list of the stamps the player holds on top of the generic list controller.
 * The filter and sort overrides return their input unchanged, so every held stamp appears in the
 * order StampManager.JoinOfHaving yields. CreateControllItem links each card object to its
 * controller and its StampJoin. SetViewItem then turns on one card per request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ListViewControllerByStamp : ListViewController<CardObjBaseStamp, UICardControllStamp, StampJoin>
{
	public void Init( GameObject basePrefab)
	{
		// Turning the object off and back on runs its OnDisable and OnEnable before InitListObject
		// builds the list.
		this.gameObject.SetActive(false);
		this.gameObject.SetActive(true);
		this.InitListObject(basePrefab);

		UpdateScrollArea();
	}

	override protected IEnumerable<StampJoin> FilterItem(IEnumerable<StampJoin> items, bool[] flags)
	{
		return items;
	}



	override protected bool FilterItem(StampJoin item, bool[] flags)
	{
		return true;
	}



	override protected IEnumerable<StampJoin> SortItem(IEnumerable<StampJoin> items, int type)
	{
		return items;
	}



	override protected IEnumerable<StampJoin> HavingItemAction()
	{
		//フィルタリング
		var having = SingletonByMonoBehaviour<StampManager>.Instance.JoinOfHaving().Where(c => FilterItem(c, FilterFlag));

		//ソート
		having = SortItem(having, 0);
		// All three SortItem passes return their input, so the final order is the order
		// JoinOfHaving produced.
		having = SortItem(having, 1);
		having = SortItem(having, this.NowSortType);

		return having;
	}

	override protected UICardControllStamp CreateControllItem(GameObject basePrefab, CardObjBaseStamp itemBase,StampJoin data)
	{
		UICardControllStamp controll = base.CreateControllItem(basePrefab, itemBase, data);
		// The card keeps both its controller and its data, so later view updates can reach either
		// one from the card alone.
		itemBase.CardControll = controll;
		itemBase.StampJoin = data;

		return controll;
	}

	override protected void ViewItemSetting(ref CardObjBaseStamp viewItem, UICardControllStamp controll)
	{

	}

	//パフォーマンス上の問題で,一度に一つのみ切り替えが可能.
	override protected void SetViewItem(int request)
	{
		//範囲外なら無視
		if (this._ItemList.Count <= request) return;
		// Any index at or past Count was rejected above, so ElementAt is only reached with an
		// index below Count.
		var viewItem = this._ItemList.ElementAt(request);

		var item = viewItem;
		item.SetCardView(true);
		item.OnView(item);
		//アイテム固有の処理をここに
		ViewItemSetting(ref item, null);
		// The card is marked visible only after its view and the OnView hook have run.
		viewItem.baseVisible = true;
	}

	override protected void SetDataForItem(CardObjBaseStamp item,StampJoin data)
	{
		item.StampJoin = data;
	}

}
