/*
 * Shows the owner's rare points; a child named button, when present, is deactivated on every
 * attach, so this counter offers no action.
 */
using UnityEngine;

public class UserProfile_rarePoint : UserProfile_Base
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

        b.SetActive(false);
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            this.viewlabel.text = this.profile.rarePoint.ToString();
        }
    }
}
