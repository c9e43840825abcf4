/*
 * Shows the owner's total paid points and, when the bound object has a button child, gives that
 * button a click handler for the purchase event.
 */
using System.Linq;
using UnityEngine;

public class UserProfile_paid : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;

        GameObject b = g.FindGameObject("button");
        if (b == null)
        {
            return;
        }
        
        UIEventTrigger trigger = b.GetComponent<UIEventTrigger>();

        // The handler is added only when the button has no trigger or an empty onClick list, so
        // repeated Attach calls, such as from refreshView, do not stack handlers.
        if (trigger == null || trigger.onClick.Count() == 0)
        {
            LPDNGUI.AddEventTrigger(b.gameObject, GameObjectExtension.GetComponentSafe<APEvent_Lobby>(g), "Evemt_Select_Purchese", "onClick");
        }
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            this.viewlabel.text = this.profile.totalPaidPoint.ToString();
        }
    }
}
