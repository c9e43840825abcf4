using UnityEngine;

/// <summary>
/// One entry of the profile header (ParameterUserProfile). Attach binds it to its object; setting
/// Value redraws it through View, which calls ViewLabel once the owner profile exists. Labels draw
/// into viewlabel, the UILabel on or under labelObject.
/// </summary>
public abstract class UserProfile_Base
{
    public GameObject ownerObject;
    public GameObject labelObject;

    float _Value;

    /// <summary>
    /// The entry's value (a slider's fill, a dummy for labels). Setting it redraws the entry.
    /// </summary>
    public float Value
    {
        get { return _Value; }
        set
        {
            _Value = value;
            View();
        }
    }

    public UserProfile profile
    {
        get { return ParameterUserProfile.OwnerProfile; }
    }

    public UILabel viewlabel
    {
        get { return labelObject == null ? null : labelObject.GetComponentInChildren<UILabel>(true); }
    }

    public abstract void Attach(GameObject g);

    public virtual void View()
    {
        if (profile == null)
        {
            return;
        }
        ViewLabel();
    }

    public virtual void ViewLabel()
    {
    }
}
