using UnityEngine;

/// <summary>
/// The news badge: shown while there is unread news.
/// </summary>
public class UserProfile_NoticeNotice_text : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = 0.0f;
    }

    public override void ViewLabel()
    {
        if (this.labelObject != null)
        {
            this.labelObject.SetActive(this.profile.isNewInfo);
        }
    }
}
