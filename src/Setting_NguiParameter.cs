/*
 * Serializable NGUI parameter defaults: a static-widget flag, integer intervals per input event, a
 * 0.3 panel fade time and a multitouch flag.
 */
using UnityEngine;

[System.Serializable]
public class Setting_NguiParameter
{
    public bool NGUI_Default_WidgetAreStatic = false;


    /// <summary>
    /// Of the interval fields only the two OnClick ones default to 5; every other interval starts
    /// at 0.
    /// </summary>
    public int Ngui_Interval_OnClick = 5;
    public int Ngui_Interval_OnHover;
    public int Ngui_Interval_OnPress;
    public int Ngui_Interval_OnSelect;
    public int Ngui_Interval_OnDoubleClick;

    public int Ngui_Interval_Long_OnClick = 5;
    public int Ngui_Interval_Long_OnHover;
    public int Ngui_Interval_Long_OnLongPress;
    public int Ngui_Interval_Long_OnDrag;

    public float UIPanel_FadeTime = 0.3f;
    public bool Ngui_allowMultiTouch = false;
}
