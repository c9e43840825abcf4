/*
 * Binds the experience gauge and copies Value, the exp fill ratio, into the UISlider on
 * labelObject or its children.
 */
using UnityEngine;

/// <summary>
/// Experience gauge: filled by exp against nextExp (350 of 500 fills 0.7).
/// </summary>
public class UserProfile_exp_slider : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        // A missing profile or a nextExp of zero or less gives 0, which avoids dividing by zero.
        this.Value = (profile == null || profile.nextExp <= 0) ? 0.0f : (float)profile.exp / profile.nextExp;
    }

    public override void ViewLabel()
    {
        if (labelObject == null)
        {
            return;
        }
        UISlider slider = labelObject.GetComponentInChildren<UISlider>(true);
        if (slider != null)
        {
            slider.value = this.Value;
        }
    }
}
