using UnityEngine;

/// <summary>
/// Badge of the friend requests the user has received.
/// </summary>
public class UserProfile_RequestFriendNum_text : UserProfile_Base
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
            this.viewlabel.text = string.Format("{0}", this.profile.requestFriendsNum);
            this.labelObject.SetActive(this.profile.requestFriendsNum > 0);
        }
    }
}
