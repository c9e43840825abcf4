/*
 * Writes the owner's level into the header label. Attach binds the object and redraws it right
 * away by setting Value.
 */
using UnityEngine;

public class UserProfile_lv_text : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            this.viewlabel.text = this.profile.level.ToString();
        }
    }
}
