/*
 * Catalog list of the sub pilots the user owns. CatalogHaving matches the master sub pilot table
 * against the user's sub pilot records, and both item providers return that list unchanged because
 * filtering and sorting here let everything through. Each card gets its MstSubPilot in m_subpilot,
 * both when its controller is created and when data is set.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// compane control for characters
/// </summary>

public class ListControllerCharacterCatalog : ListViewController<CardObjBaseCaracter, UICardControllCaracter, MstSubPilot>
{
    // Member Methods

    protected override IEnumerable<MstSubPilot> HavingItemAction()
    {
        return CatalogHaving();
    }

    protected override IEnumerable<MstSubPilot> HavingItemActionSort()
    {
        var adapt = CatalogHaving();
        return adapt;
    }

    /// <summary>
    /// Nested scan: a master entry is added each time a user record's mstId, as text, equals its
    /// index, so index "105" matches mstId 105. The list follows master order, and a master entry
    /// matched by several user records appears once per record.
    /// </summary>
    private List<MstSubPilot> CatalogHaving()
    {
        var mstData = ISettingGetter<LitJson.JsonData, MstSubPilot>.GetAll();
        var userData = ILoadJsonUserDefault<SubPilotUserData>.GetInstance().GetAll();
        List<MstSubPilot> havingList = new List<MstSubPilot>();

        foreach (var mst in mstData)
        {
            foreach (var user in userData)
            {
                if (mst.Value.index == user.Value.mstId.ToString())
                {
                    havingList.Add(mst.Value);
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

    protected override IEnumerable<MstSubPilot> FilterItem(IEnumerable<MstSubPilot> items, bool[] flags)
    {
        return items;
    }
    protected override bool FilterItem(MstSubPilot item, bool[] flags)
    {
        return true;
    }

    protected override IEnumerable<MstSubPilot> SortItem(IEnumerable<MstSubPilot> items, int type)
    {
        // Returns the items as given, so the catalog keeps master order.
        return items;
    }

    protected override UICardControllCaracter CreateControllItem(GameObject basePrefab, CardObjBaseCaracter itemBase, MstSubPilot data)
    {
        var uiControll = base.CreateControllItem(basePrefab, itemBase, data);
        itemBase.uiCardControll = uiControll;
        itemBase.m_subpilot = data;
        return uiControll;
    }

    /// <summary>
    /// The branch is empty, and SetViewItem passes a null controller here anyway.
    /// </summary>
    protected override void ViewItemSetting(ref CardObjBaseCaracter viewItem, UICardControllCaracter controll)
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
    protected override void SetDataForItem(CardObjBaseCaracter item, MstSubPilot data)
    {
        item.m_subpilot = data;
    }
    /// <summary>
    /// Only writes a log line.
    /// </summary>
    private void OnRemoveClick()
    {
        Debug.Log("OnRemoveClick()");
    }
}
