/*
 * Shows the count of presents on the profile header badge. Counts over the display limit are
 * capped with a plus sign, and the badge is hidden while no present is waiting.
 */
using UnityEngine;
using System;

public class UserProfile_PresentNum_text : UserProfile_Base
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
            // 表示上限より数値が大きいならば、上限値＋「+」表示にする
            if (this.profile.presentNum > Define._display_limit_present_num)
            {
                // With a limit of 99, 150 presents show "99+"; exactly 99 shows "99".
                this.viewlabel.text = String.Format("{0}+", Define._display_limit_present_num);
            }
            else
            {
                this.viewlabel.text = String.Format("{0}", this.profile.presentNum);
            }

            // The badge hides when there is no present.
            this.labelObject.SetActive(this.profile.presentNum > 0);
        }
    }
}
