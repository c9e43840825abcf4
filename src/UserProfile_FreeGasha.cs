using UnityEngine;

/// <summary>
/// The friend point balance shown at the free (friend point) gacha.
/// </summary>
public class UserProfile_FreeGasha : UserProfile_Base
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
            this.viewlabel.text = this.profile.friendPoint.ToString();
        }
    }
}
