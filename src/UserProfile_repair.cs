/*
 * Shows how many recovery items the owner holds, read from OwnerProfileManager rather than the
 * profile. The child button is wired to the shop recovery event.
 */
using System;
using System.Linq;
using UnityEngine;

public class UserProfile_repair : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        if (g == null)
        {
            return;
        }

        this.labelObject = g;
        this.Value = 0.0f;

        GameObject b = g.FindGameObject("button");
        if (b == null)
        {
            return;
        }

        UIEventTrigger trigger = b.GetComponent<UIEventTrigger>();
        // Adding the handler only when none exists keeps repeated attaches from stacking click
        // handlers.
        if (trigger == null || trigger.onClick.Count() == 0)
        {
            LPDNGUI.AddEventTrigger(b.gameObject, GameObjectExtension.GetComponentSafe<APEvent_Lobby>(g), "Event_Select_ShopItemRecovery", "onClick");
        }
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            var itemData = LocationEntityBase<OwnerProfileManager>.getInstance().UserRecoveryItem;
            // With no recovery item data, the label shows 0.
            if (itemData == null)
            {
                this.viewlabel.text = "0";
            }
            else
            {
                this.viewlabel.text = itemData.num.ToString();
            }
        }
    }
}
