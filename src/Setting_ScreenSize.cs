/*
 * Serializable screen settings: manual size defaults to 1280 by 720, scaling style to its zero
 * value.
 */
using UnityEngine;

[System.Serializable]
public class Setting_ScreenSize
{

    public bool screen_debuging = false;

    public bool screen_fit_height = false;
    public UIRoot.Scaling screen_scalingStyle;
    public int screen_manualHeight = 720;
    public int screen_manualWidth = 1280;
}
