/*
 * Shows the experience still needed for the next level, nextExp minus exp: for example, 500 and
 * 320 give "あと 180".
 */
using UnityEngine;

public class UserProfile_lv_remain : UserProfile_Base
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
            viewlabel.text = string.Format("あと {0}", this.profile.nextExp - this.profile.exp);
        }
    }
}
