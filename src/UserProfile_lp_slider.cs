using UnityEngine;

/// <summary>
/// Stamina gauge: filled by stamina against maxStamina. The stamina countdown sets Value as points
/// come back.
/// </summary>
public class UserProfile_lp_slider : UserProfile_Base
{
    public override void Attach(GameObject g)
    {
        labelObject = g;
        this.Value = (profile == null || profile.maxStamina <= 0) ? 0.0f : (float)profile.stamina / profile.maxStamina;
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
