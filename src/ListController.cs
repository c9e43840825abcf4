/*
 * Card list of the monsters the player has, built on ListViewController. HavingItemAction takes
 * items from MonsterManager.JoinOfHaving; the filter lets every item through and the sort orders
 * by rarity, highest first. CreateControllItem and SetDataForItem tie each card to its
 * MonsterJoin.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// manager that controls the list
/// </summary>
public class ListController : ListViewController<CardObjBase, UICardControll, MonsterJoin>
{
    /// <summary>
    /// リストの初期化処理
    /// </summary>
    public void Init(GameObject basePrefab)
    {
        InitListObject(basePrefab);
        UpdateScrollArea();
    }

    protected override IEnumerable<MonsterJoin> FilterItem(IEnumerable<MonsterJoin> items, bool[] flags)
    {
        return items;
    }
    protected override bool FilterItem(MonsterJoin item, bool[] flags)
    {
        return true;
    }

    protected override IEnumerable<MonsterJoin> SortItem(IEnumerable<MonsterJoin> items, int type)
    {
        // Ignores type, so every call orders by mst.rare descending. Because OrderByDescending is
        // stable, the three calls in HavingItemAction give the same order as one.
        return items.OrderByDescending(c => c.mst.rare);
    }
    protected override IEnumerable<MonsterJoin> HavingItemAction()
    {
        var adapt = MonsterManager.JoinOfHaving().Where(c => FilterItem(c, FilterFlag));
        adapt = SortItem(adapt, 0);
        adapt = SortItem(adapt, 1);
        adapt = SortItem(adapt, NowSortType);
        // Where and OrderByDescending are deferred, so filtering and sorting run when the caller
        // enumerates the result.
        return adapt;
    }

    protected override UICardControll CreateControllItem(GameObject basePrefab, CardObjBase itemBase, MonsterJoin data)
    {
        var uiControll = base.CreateControllItem(basePrefab, itemBase, data);
        itemBase.uiCardControll = uiControll;
        itemBase.monsterJoin = data;
        return uiControll;
    }

    protected override void ViewItemSetting(ref CardObjBase viewItem, UICardControll controll)
    {
        if (controll != null)
        {
            controll.UpdateMark();
        }
    }
    protected override void SetViewItem(int request)
    {
        // A request at or past the item count is ignored.
        if (_ItemList.Count <= request)
        {
            return;
        }
        var viewItem = _ItemList.ElementAt(request);
        var temp = viewItem;
        temp.SetCardView(true);
        temp.OnView(temp);
        // Passes a null controller, so UpdateMark is not called on this path.
        ViewItemSetting(ref temp, null);

        viewItem.baseVisible = true;
    }
    protected override void SetDataForItem(CardObjBase item, MonsterJoin data)
    {
        item.monsterJoin = data;
    }
}
