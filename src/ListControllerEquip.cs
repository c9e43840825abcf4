/*
 * Lists the parts the player owns. HavingItemAction returns EquipManager.JoinOfHaving through a
 * filter and sort that let everything through. HavingItemActionSort can narrow the list to parts
 * usable by the character shown in the lobby, then orders it with ZoidPartsSort. DedicatedFilter
 * switches that narrowing on, and a caller-supplied callback runs when the remove control is
 * clicked.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Class for controll equip
/// </summary>
public class ListControllerEquip : ListViewController<CardObjBaseEquip, UICardControllEquip, EquipJoin>
{
    /// <summary>
    /// Set through SetRemoveSelectCallback; while it is null, a remove click only logs.
    /// </summary>
    private System.Action RemoveSelectCallback = null;
    private bool _DedicatedFilter = false;
    /// <summary>
    /// Write-only; HavingItemActionSort reads the value on its next call.
    /// </summary>
    public bool DedicatedFilter
    {
        set { _DedicatedFilter = value; }
    }
    /// <summary>
    /// init function for list
    /// </summary>
    public void Init(GameObject basePrefab)
    {
        InitListObject(basePrefab);
        UpdateScrollArea();
    }

    /// <summary>
    /// the function for item filter
    /// </summary>
    protected override IEnumerable<EquipJoin> FilterItem(IEnumerable<EquipJoin> items, bool[] flags)
    {
        return items;
    }
	
    protected override bool FilterItem(EquipJoin item, bool[] flags)
    {
        return true;
    }
	
    protected override IEnumerable<EquipJoin> SortItem(IEnumerable<EquipJoin> items, int type)
    {
        return items;
    }
	
    protected override IEnumerable<EquipJoin> HavingItemAction()
    {
        var adapt = EquipManager.JoinOfHaving().Where(c => FilterItem(c, FilterFlag));
        adapt = SortItem(adapt, 0);
        adapt = SortItem(adapt, 1);
        // SortItem returns its input, so the order stays that of JoinOfHaving.
        adapt = SortItem(adapt, NowSortType);
        return adapt;
    }

    protected override IEnumerable<EquipJoin> HavingItemActionSort()
    {
        var equipJoin = EquipManager.JoinOfHaving();
        // The character currently shown in the lobby; the part ids are compared with its
        // MstData.chara_id.
        var lobCharCtrl = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar;
        List<EquipJoin> buf = new List<EquipJoin>();

        // 登録されているパーツであれば装着中のゾイドに対応したパーツだけを表示
        if (_DedicatedFilter)
        {
            foreach (var eqp in equipJoin)
            {
                // CharaIds is a comma list in which 0 fits any character: "0" always passes, while
                // "12,34" passes only when chara_id is 34. Entries that do not parse as an int are
                // skipped, and the break stops a part from being added twice.
                string[] charaIds = eqp.mst.CharaIds.Split(',');
                foreach(string charaId in charaIds)
                {
                    int Id  = -1;
                    if( int.TryParse(charaId, out Id) )
                    {
                        if( Id == 0 || Id == lobCharCtrl.MstData.chara_id )
                        {
                            buf.Add(eqp);
                            break;
                        }
                    }
                }
            }
            equipJoin = buf;
        }

        // The final order comes from ZoidPartsSort, whether or not the filter ran.
        return SingletonByMonoBehaviour<ZoidPartsSort>.Instance.SortPartsList(equipJoin);
    }

    protected override UICardControllEquip CreateControllItem(GameObject basePrefab, CardObjBaseEquip itemBase, EquipJoin data)
    {
        var uiControll = base.CreateControllItem(basePrefab, itemBase, data);
        itemBase.uiCardControll = uiControll;
        itemBase.equipJoin = data;
        return uiControll;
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

    protected override void SetDataForItem(CardObjBaseEquip item, EquipJoin data)
    {
        item.equipJoin = data;
    }

    /// <summary>
    /// Equip Remove callback
    /// </summary>
    /// <param name="callback"></param>
    public void SetRemoveSelectCallback(System.Action callback)
    {
        RemoveSelectCallback = callback;
    }
    private void OnRemoveClick()
    {
        Debug.Log("OnRemoveClick()");
        // Does nothing beyond the log line when no callback has been set.
        if (RemoveSelectCallback != null)
        {
            RemoveSelectCallback();
        }
    }
}
