/*
 * Catalog list of parts from the equipment library. CatalogHaving keeps each library EquipJoin
 * whose master index also appears in the EquipLibrary settings and yields its WeaponStatus. Both
 * item providers return that list, with filter and sort letting it through unchanged. Each card
 * stores its WeaponStatus in m_subpilot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// compane control for parts
/// </summary>

public class ListControllerPartsCatalog : ListViewController<CardObjBaseParts, UICardControllParts, WeaponStatus>
{
    // Member Methods

    protected override IEnumerable<WeaponStatus> HavingItemAction()
    {
        return CatalogHaving();
    }

    protected override IEnumerable<WeaponStatus> HavingItemActionSort()
    {
        var adapt = CatalogHaving();
        return adapt;
    }

    /// <summary>
    /// For each library entry, every settings entry with the same index adds user.mst once. The
    /// list therefore follows library order, and a library entry with no matching index is left
    /// out.
    /// </summary>
    private List<WeaponStatus> CatalogHaving()
    {
        List<EquipJoin> userData = EquipManager.JoinOfLibrary().ToList();
        var mstData = ISettingGetter<JsonData_EquipLibrary, EquipLibrary>.GetAll();
        List<WeaponStatus> havingList = new List<WeaponStatus>();

        foreach (var user in userData)
        {
            foreach (var mst in mstData)
            {
                if (user.mst.index == mst.Value.index)
                {
                    havingList.Add(user.mst);
                }
            }
        }
        return havingList;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init(GameObject basePrefab)
    {
        InitListObject(basePrefab);
        UpdateScrollArea();
    }

    protected override IEnumerable<WeaponStatus> FilterItem(IEnumerable<WeaponStatus> items, bool[] flags)
    {
        return items;
    }
    protected override bool FilterItem(WeaponStatus item, bool[] flags)
    {
        return true;
    }

    protected override IEnumerable<WeaponStatus> SortItem(IEnumerable<WeaponStatus> items, int type)
    {
        // Returns the items as given, so library order is kept.
        return items;
    }

    protected override UICardControllParts CreateControllItem(GameObject basePrefab, CardObjBaseParts itemBase, WeaponStatus data)
    {
        var uiControll = base.CreateControllItem(basePrefab, itemBase, data);
        itemBase.uiCardControll = uiControll;
        // m_subpilot holds the WeaponStatus here, and SetDataForItem writes the same field.
        itemBase.m_subpilot = data;
        return uiControll;
    }

    protected override void ViewItemSetting(ref CardObjBaseParts viewItem, UICardControllParts controll)
    {
        if (controll != null)
        {
            // ここから実物のカード見た目に関する設定を行う箇所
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
        ViewItemSetting(ref temp, null);

        viewItem.baseVisible = true;
    }
    protected override void SetDataForItem(CardObjBaseParts item, WeaponStatus data)
    {
        item.m_subpilot = data;
    }
    private void OnRemoveClick()
    {
        // Only writes a log line.
        UnityEngine.Debug.Log("OnRemoveClick()");
    }
}
