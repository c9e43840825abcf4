/*
 * Holds the persisted key bindings as two plain lists, one per input device, with public fields
 * and parameterless constructors on KeyboardConfig and PadConfig. The Init methods overwrite a
 * list with the built-in defaults. KeyConfig stores the record through SaveGame and turns each
 * list into a dictionary keyed by action name. A keyboard entry can carry several keys for one
 * action, while a pad entry is either a single KeyCode or one direction of a named input axis.
 */
using UnityEngine;
using System.Collections.Generic;


public class Savedata_KeyConfig : ISavedata
{
    //キーコンフィグ
    public List<KeyboardConfig> keyconfigList;

    //パッドコンフィグ
    public List<PadConfig> padConfigList;

    /// <summary>
    /// Resets both devices; KeyConfig also calls each half separately to reset one device.
    /// </summary>
    public void Init_Savedata_KeyConfig()
    {
        InitKeyboardConfig();
        InitPadConfig();
    }

    public void InitKeyboardConfig()
    {
        // Each call builds a new list, so a list handed out earlier is not changed.
        keyconfigList = new List<KeyboardConfig>();

        //移動
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.MoveF, new List<KeyCode> { KeyCode.W }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.MoveB, new List<KeyCode> { KeyCode.S }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.MoveR, new List<KeyCode> { KeyCode.D }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.MoveL, new List<KeyCode> { KeyCode.A }));

        //攻撃
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Attack1, new List<KeyCode> { KeyCode.L }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Attack2, new List<KeyCode> { KeyCode.K }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Attack3, new List<KeyCode> { KeyCode.J }));

        //ゲームシステム操作
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.MapZoomOut, new List<KeyCode> { KeyCode.Tab }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.StampView, new List<KeyCode> { KeyCode.Return }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.StampScroll, new List<KeyCode> { KeyCode.UpArrow }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.StampSelect, new List<KeyCode> { KeyCode.LeftArrow }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.StampSend, new List<KeyCode> { KeyCode.RightArrow }));

        //特殊操作
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Repair, new List<KeyCode> { KeyCode.R }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Return, new List<KeyCode> { KeyCode.Escape }));
        // Two keys for one action: either Shift key triggers Burst, since KeyConfig accepts any
        // listed key.
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Burst, new List<KeyCode> { KeyCode.LeftShift, KeyCode.RightShift }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.Build, new List<KeyCode> { KeyCode.LeftControl, KeyCode.RightControl }));

        keyconfigList.Add(new KeyboardConfig(KeyConfigName.GeneralF, new List<KeyCode> { KeyCode.Y }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.GeneralB, new List<KeyCode> { KeyCode.U }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.GeneralR, new List<KeyCode> { KeyCode.I }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.GeneralL, new List<KeyCode> { KeyCode.O }));
        keyconfigList.Add(new KeyboardConfig(KeyConfigName.MenuOpen, new List<KeyCode> { KeyCode.P }));

    }

    public void InitPadConfig()
    {
        // Not every action gets a pad binding: MapZoomOut, GeneralB and MenuOpen have none, so pad
        // queries for them return false or 0.
        padConfigList = new List<PadConfig>();

        // One axis serves two actions by direction: Vertical above 0 is MoveF and below 0 is
        // MoveB.
        padConfigList.Add(new PadConfig(KeyConfigName.MoveF, "Vertical", AxisButtonType.Positive));
        padConfigList.Add(new PadConfig(KeyConfigName.MoveB, "Vertical", AxisButtonType.Negative));
        padConfigList.Add(new PadConfig(KeyConfigName.MoveR, "Horizontal", AxisButtonType.Positive));
        padConfigList.Add(new PadConfig(KeyConfigName.MoveL, "Horizontal", AxisButtonType.Negative));

        padConfigList.Add(new PadConfig(KeyConfigName.Attack1, KeyCode.JoystickButton2));
        padConfigList.Add(new PadConfig(KeyConfigName.Attack2, KeyCode.JoystickButton1));
        padConfigList.Add(new PadConfig(KeyConfigName.Attack3, KeyCode.JoystickButton0));

        padConfigList.Add(new PadConfig(KeyConfigName.Burst, KeyCode.JoystickButton4));
        // Build, GeneralF, GeneralL and GeneralR share the Vertical3 and Horizontal3 axes, split
        // by sign.
        padConfigList.Add(new PadConfig(KeyConfigName.Build, "Vertical3", AxisButtonType.Negative));
        padConfigList.Add(new PadConfig(KeyConfigName.GeneralF, "Vertical3", AxisButtonType.Positive));
        padConfigList.Add(new PadConfig(KeyConfigName.GeneralL, "Horizontal3", AxisButtonType.Negative));
        
        padConfigList.Add(new PadConfig(KeyConfigName.GeneralR, "Horizontal3", AxisButtonType.Positive));
        
        padConfigList.Add(new PadConfig(KeyConfigName.Repair, KeyCode.JoystickButton8));
        padConfigList.Add(new PadConfig(KeyConfigName.Return, KeyCode.JoystickButton9));
        padConfigList.Add(new PadConfig(KeyConfigName.StampView, KeyCode.JoystickButton5));
        padConfigList.Add(new PadConfig(KeyConfigName.StampScroll, "Vertical2", AxisButtonType.Negative));
        padConfigList.Add(new PadConfig(KeyConfigName.StampSelect, "Horizontal2", AxisButtonType.Positive));
        padConfigList.Add(new PadConfig(KeyConfigName.StampSend, KeyCode.JoystickButton3));
    }

}

/// <summary>
/// One action and the keys bound to it; the list passed in is kept, not copied.
/// </summary>
public class KeyboardConfig
{
    public KeyConfigName _ConfigName;
    public List<KeyCode> _Key;

    public KeyboardConfig()
    {

    }
    public KeyboardConfig(KeyConfigName config, List<KeyCode> keys)
    {
        _ConfigName = config;
        _Key = keys;
    }
}

/// <summary>
/// One pad binding. _InputType selects which fields matter: Key uses _Key and Axis uses _Axis.
/// _AxisBtnType gives the active direction of an axis, and for a Key binding it sets the sign
/// KeyConfig.GetPadKeyValue returns.
/// </summary>
public class PadConfig
{
    public KeyConfigName _ConfigName;
    public InputType _InputType;
    public KeyCode _Key;
    public string _Axis;
    public AxisButtonType _AxisBtnType;

    public enum InputType
    {
        Key,
        Axis
    };

    public PadConfig()
    {

    }

    /// <summary>
    /// Key bindings default to AxisButtonType.None, so the analog read gives -1 when the key is
    /// pressed.
    /// </summary>
    public PadConfig(KeyConfigName config, KeyCode keyCode, AxisButtonType type = AxisButtonType.None)
    {
        _ConfigName = config;
        _InputType = InputType.Key;
        _Key = keyCode;
        _AxisBtnType = type;
    }

    /// <summary>
    /// With the default None, any non-zero axis value counts as active.
    /// </summary>
    public PadConfig(KeyConfigName config, string axisName, AxisButtonType type = AxisButtonType.None)
    {
        _ConfigName = config;
        _InputType = InputType.Axis;
        _Axis = axisName;
        _AxisBtnType = type;
    }

}
