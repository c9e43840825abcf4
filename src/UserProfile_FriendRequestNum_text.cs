/*
 * Shows the pending friend request count on a badge, capping the printed number and hiding the
 * badge when there are none.
 */
using UnityEngine;
using System;

public class UserProfile_FriendRequestNum_text : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;
    }

    public override void ViewLabel()
    {
        if ( this.viewlabel != null )
        {
            // 表示上限より数値が大きいならば、上限値＋「+」表示にする
            if ( this.profile.friendRequestNum > Define._display_limit_friendRequest_num )
            {
                this.viewlabel.text = String.Format("{0}+", Define._display_limit_friendRequest_num );
            }
            else
            {
                this.viewlabel.text = String.Format("{0}", this.profile.friendRequestNum );
            }

            // Visibility reads the static OwnerProfile rather than this entry's profile; a count
            // of zero hides the badge object.
            bool isNotifyMissionEnabled = ParameterUserProfile.OwnerProfile.friendRequestNum > 0;
            this.labelObject.gameObject.SetActive( isNotifyMissionEnabled );
        }
    }
}
