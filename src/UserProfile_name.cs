/*
 * Shows the owner's nickname. Encoding support is switched off on attach and again after each
 * update, so markup in a nickname appears as plain text rather than being interpreted.
 */
using UnityEngine;

public class UserProfile_name : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;

        if (this.viewlabel != null)
        {
            this.viewlabel.supportEncoding = false;
        }
    }

    public override void ViewLabel()
    {
        if (viewlabel != null)
        {
            viewlabel.text = profile.nickname;
        }

        if (this.viewlabel != null)
        {
            if (viewlabel.supportEncoding == true)
            {
                viewlabel.supportEncoding = false;
            }
        }
    }
}
