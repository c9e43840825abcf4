/*
 * Shows the player's held items as a list. GetItemDelegate hides the template and checks whether
 * any item outside category 30 exists. If none does, it shows a dialog that leads back to the
 * Other menu. Otherwise it waits for a panel refresh and runs RepositionCorutine. That coroutine
 * clones one row per stored item with addItemMenu, then repositions the grid and scroll view.
 */
using UnityEngine;

using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


using LitJson;

public class VALVORIAOtherItem : VALVORIADefault
{
    public override void PostAction() {
        base.PostAction();
        callGetItem(newpref);
    }

    private void callGetItem(GameObject obj){
        GetItemDelegate(ILoadJsonUserDefault<GetItemUserData>.GetInstance() as LoadJsons_GetItemUserData, obj);
    }

    /// <summary>
    /// Returns the same object that was passed in, with its category overwritten to 4. The stored
    /// entry itself changes, not a copy.
    /// </summary>
    private GetItemUserData getPrizeItem(GetItemUserData aItem)
    {
        if(aItem == null){
            return null;
        }

        GetItemUserData item = aItem;

        item.category = 4;
        return item;
    }

    /// <summary>
    /// Returns false only for a null item. Any missing child label or card is skipped, and the row
    /// still counts as added.
    /// </summary>
    private bool addItemMenu(GetItemUserData aItem, GameObject aObj){
        if (aItem == null)
        {
            return false;
        }

        // Row names are "item_" plus the master id, so an item with mstId 120 becomes "item_120".
        GameObject pref_item = FactoryPrefab.Create(aObj, "item_" + aItem.mstId);

        Transform num = pref_item.transform.FindChild("Label_num");
        if (num)
        {
            UILabel num_label = num.gameObject.GetComponent<UILabel>();
            if (num_label)
            {
                num_label.text = aItem.num.ToString();
            }
        }
        Transform name = pref_item.transform.FindChild("item_name");
        // The PrizeData is built only to look up the master item for the name and caption, and to
        // draw the thumbnail.
        PrizeData tmp = new PrizeData();
        tmp.category = aItem.category;
        tmp.itemId = aItem.mstId;
        tmp.count = aItem.num;
        if (name)
        {
            UILabel name_label = name.gameObject.GetComponent<UILabel>();
            if (name_label)
            {
                name_label.text = tmp.getMstItem<MstItem>().name;
            }
        }

        Transform exp = pref_item.transform.FindChild("explain");
        if (exp)
        {
            UILabel exp_label = exp.gameObject.GetComponent<UILabel>();
            if (exp_label)
            {
                exp_label.text = tmp.getMstItem<MstItem>().caption;
            }
        }

        Transform card = pref_item.transform.FindChild("card");
        if (card)
        {
            foreach (Transform child in card.transform)
            {
                // Object.Destroy runs at the end of the frame, so the old children still exist
                // while the new thumbnail is created.
                UnityEngine.Object.Destroy(child.gameObject);
            }
            var col = tmp.FactoryThumbnailAndFrame(card.gameObject);
            if (col)
            {
                var btn = col.GetComponentInChildren<UIButtonScale>();
                if (btn)
                {
                    // Removes the press-scale effect from the thumbnail, so the card does not
                    // react to taps.
                    UnityEngine.Object.Destroy(btn);
                }
            }
        }
        return true;
    }

    private void GetItemDelegate(LoadJsons_GetItemUserData api, GameObject obj)
    {
        Action repositionAction = () =>
            {
                LocationEntityBase<Lobby_OtherItem>.getInstance().StartCoroutine(RepositionCorutine(obj));
            };

        // Category 30 entries are left out of this check only. RepositionCorutine still builds
        // rows from every stored item.
        var tmp = ISettingGetter<JsonData, GetItemUserData>.GetAll().Where(item => item.Value.category != 30).ToList();

        if (tmp != null && 0 < tmp.Count)
        {
            LPDNGUI.refreshUIPanelStatic(LoadUri.getRootTransform(parent_transform).gameObject, () =>
                {
                    repositionAction();
                });
        }
        else
        {
            LocationEntityBase<Lobby_OtherItem>.getInstance().StartCoroutine(OpenListEmptyWindow());
        }
        obj.SetActive(false);
    }

    IEnumerator OpenListEmptyWindow()
    {
        while(ScreenMaskController.getInstance().gameObject.activeSelf) yield return true;
        // The localized message is split on commas. Part 0 and part 1 go to the dialog's first two
        // arguments, and part 2 is the button text, so the message needs at least three parts.
        var message = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "VALVORIAOtherItem.NoItem").Split(',');

        DialogController.setActive(message[0], message[1],
            new Dictionary<DialogController.selector, DialogController.Customize>{
                    {DialogController.selector.sure, 
                        new DialogController.Customize{
                            text = message[2], 
                            action = () => {
                                // The button removes the item-list state, closes the dialog and
                                // switches to the Other menu state, in that order.
                                LocationEntityBase<BackGroundFrame>.RemoveLocation(LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_OtherItem>());
                                DialogController.setActive(false);
                                APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_Other));
                            }
                        }
                    }
                });
    }

    private IEnumerator RepositionCorutine(GameObject obj){
        Dictionary<string, GetItemUserData> tmp = ILoadJsonUserDefault<GetItemUserData>.GetInstance().GetAll();
        int item_count = 0;
        foreach(GetItemUserData item in tmp.Values){
            if(item != null){
                GetItemUserData _item = getPrizeItem(item);
                if(_item != null && addItemMenu(_item, obj)){
                    ++item_count;
                }
            }
        }

        // Yields at least one frame before the grid is repositioned, and leaves the loop once the
        // added-row count reaches the number of stored entries.
        while(true){
            yield return true;
            if(item_count >= tmp.Count){ break; }
        }

        parent_transform.GetComponentInChildren<UIGrid>().Reposition();
        parent_transform.GetComponentInChildren<UIScrollView>().UpdatePosition();
    }
}
