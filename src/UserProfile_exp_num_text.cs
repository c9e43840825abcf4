/*
 * Shows the owner's experience points; Attach also makes the bound object active before any value
 * is shown.
 */
using UnityEngine;

public class UserProfile_exp_num_text : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        this.labelObject = g;
        
        if (null != this.labelObject)
        {
            this.labelObject.SetActive(true);
        }

        this.Value = 0.0f;
    }

    public override void ViewLabel()
    {
        if (this.viewlabel != null)
        {
            this.viewlabel.text = string.Format("{0}", this.profile.exp);
        }
    }
}
