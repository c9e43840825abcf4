/*
 * Maps named game actions to keyboard keys and gamepad inputs, and answers held, pressed and
 * released queries for them. LoadKeyConfigFile reads the stored bindings, creating and storing
 * defaults when none are read, and copies them into two dictionaries keyed by action name. The
 * query methods read only those dictionaries, and SaveKeyConfigFile and the Init methods
 * dereference saveData and the dictionaries, so LoadKeyConfigFile must run first. Keyboard queries
 * try each bound KeyCode in turn. Pad queries either test one KeyCode or read an input axis, and
 * axis activity is tracked step by step in joyStickStatusList to give button-like down, held and
 * up edges. GetAnyKey and GetAnyAxis poll for whatever input is currently active.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class KeyConfig
{
    /// <summary>
    /// Action name to every keyboard key bound to it; any one of the keys counts as the action.
    /// Null until LoadKeyConfigFile runs.
    /// </summary>
    public Dictionary<KeyConfigName, List<KeyCode>> keyconfigDic;

    /// <summary>
    /// Action name to its single pad binding. The PadConfig objects are the same instances held in
    /// the list they were loaded from, so editing one also changes that list.
    /// </summary>
    public Dictionary<KeyConfigName, PadConfig> padConfigDic;

    /// <summary>
    /// The loaded or default save record; SaveKeyConfigFile writes the dictionaries back into it
    /// before storing.
    /// </summary>
    private Savedata_KeyConfig saveData;


    /// <summary>
    /// キーコンフィグファイル読み込み
    /// </summary>
    public void LoadKeyConfigFile()
    {
        // New dictionaries on each load, so bindings from an earlier load do not survive.
        keyconfigDic = new Dictionary<KeyConfigName, List<KeyCode>>();
        padConfigDic = new Dictionary<KeyConfigName, PadConfig>();

        //初期登録（キーの割り当てを初期化する）
        
        SaveGame saveGame = BackGroundFrame.getSaveInstance();
        saveData = saveGame.Read<Savedata_KeyConfig>();
        // When Read returns null, defaults are built and stored at once so the next load reads
        // them.
        if (saveData == null)
        {
            saveData = new Savedata_KeyConfig();
            saveData.Init_Savedata_KeyConfig();
            saveGame.Store<Savedata_KeyConfig>(saveData);
        }

        //設定ファイルを読み込む。
        if(saveData != null)
        {
            // Keyboard bindings are converted first, then pad bindings; each conversion keeps only
            // the first entry per action name.
            ConvertKeyboardConfig(saveData.keyconfigList);
            ConvertPadConfig(saveData.padConfigList);
        }
    }

    /// <summary>
    /// Rebuilds both lists from the current dictionaries and stores them, so edits made to
    /// keyconfigDic or padConfigDic persist. Entries come out in dictionary enumeration order, not
    /// in the default order.
    /// </summary>
    public void SaveKeyConfigFile()
    {
        List<KeyboardConfig> kList = new List<KeyboardConfig>();
        List<PadConfig> pList = new List<PadConfig>();

        foreach (var pair in keyconfigDic)
        {
            // The key list itself is passed, so the saved entry shares it with keyconfigDic.
            kList.Add(new KeyboardConfig(pair.Key, pair.Value));
        }

        foreach (var p in padConfigDic)
        {
            pList.Add(p.Value);
        }

        saveData.keyconfigList = new List<KeyboardConfig>(kList);
        saveData.padConfigList = new List<PadConfig>(pList);
        SaveGame saveGame = BackGroundFrame.getSaveInstance();
        saveGame.Store(saveData);
    }

    /// <summary>
    /// Replaces saveData with defaults and stores it, but leaves keyconfigDic and padConfigDic as
    /// they are, so queries keep using the old bindings until LoadKeyConfigFile runs again.
    /// </summary>
    public void InitKeyConfigFile()
    {
        saveData = new Savedata_KeyConfig();
        saveData.Init_Savedata_KeyConfig();
        SaveGame saveGame = BackGroundFrame.getSaveInstance();
        saveGame.Store(saveData);
    }

    /// <summary>
    /// Resets only the keyboard half: regenerates the keyboard defaults in saveData, rebuilds
    /// keyconfigDic from them and stores the record, while saveData's pad list is kept.
    /// </summary>
    public void InitKeybordConfig()
    {
        saveData.InitKeyboardConfig();
        // Cleared first because ConvertKeyboardConfig skips names already present and would
        // otherwise keep the old keys.
        keyconfigDic.Clear();
        ConvertKeyboardConfig(saveData.keyconfigList);
        SaveGame saveGame = BackGroundFrame.getSaveInstance();
        saveGame.Store(saveData);
    }

    /// <summary>
    /// Pad counterpart of InitKeybordConfig; the keyboard list in saveData is kept.
    /// </summary>
    public void InitPadConfig()
    {
        saveData.InitPadConfig();
        padConfigDic.Clear();
        ConvertPadConfig(saveData.padConfigList);
        SaveGame saveGame = BackGroundFrame.getSaveInstance();
        saveGame.Store(saveData);
    }

    void ConvertKeyboardConfig(List<KeyboardConfig> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            KeyboardConfig kConfig = list[i];
            // With duplicate action names the first entry wins and later ones are ignored. The key
            // list is copied, so later edits to the dictionary entry do not change the source
            // list.
            if (!keyconfigDic.ContainsKey(kConfig._ConfigName))
            {
                //キーコンフィグ登録
                keyconfigDic.Add(kConfig._ConfigName, new List<KeyCode>(kConfig._Key));
            }
        }
    }

    void ConvertPadConfig(List<PadConfig> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            PadConfig pConfig = list[i];
            // As with keyboard bindings, the first entry for an action wins.
            if (!padConfigDic.ContainsKey(pConfig._ConfigName))
            {
                //コンフィグ登録
                padConfigDic.Add(pConfig._ConfigName, pConfig);
            }
        }
    }

    /// <summary>
    /// Axis names polled by GetAnyAxis in this order; the first one with a non-zero value is
    /// reported.
    /// </summary>
    readonly string[] AXIS_NAME = new string[] { "Vertical", "Horizontal", "Vertical2", "Horizontal2", "Vertical3", "Horizontal3", "Vertical4", "Horizontal4" };

    /// <summary>
    /// State of an axis binding treated as a button: Begin on the first active step, Press while it
    /// stays active, End on the first inactive step, after which the entry is removed.
    /// </summary>
    public enum JoyStickStatus
    {
        None,
        Begin,
        Press,
        End
    }

    /// <summary>
    /// Only actions with an active or just-released axis have entries; a missing entry means idle.
    /// </summary>
    public Dictionary<KeyConfigName, JoyStickStatus> joyStickStatusList = new Dictionary<KeyConfigName, JoyStickStatus>();

    /// <summary>
    /// Advances one action's axis state by one step. Trace: three active calls give Begin, Press,
    /// Press; then an inactive call gives End and a second inactive call removes the entry. An
    /// inactive call with no entry does nothing. InputCheck advances it on every pad axis query, so
    /// the step happens once per query: asking GetKeyDown and GetKey for the same action in one
    /// frame advances it twice.
    /// </summary>
    void JoyStickStatusCheck(KeyConfigName keyName, bool nowPress)
    {
        //押されていれば
        if (nowPress)
        {
            //listにキーがなければ新規追加
            if (!joyStickStatusList.ContainsKey(keyName))
            {
                joyStickStatusList.Add(keyName, JoyStickStatus.Begin);
            }
            //移動開始時なら移動中に変更
            else if (joyStickStatusList[keyName] == JoyStickStatus.Begin)
            {
                joyStickStatusList[keyName] = JoyStickStatus.Press;
            }
        }
        //押されていない
        else
        {
            //あれば
            if (joyStickStatusList.ContainsKey(keyName))
            {
                //押されていたなら離した瞬間に変更
                if (joyStickStatusList[keyName] == JoyStickStatus.Press || joyStickStatusList[keyName] == JoyStickStatus.Begin)
                {
                    joyStickStatusList[keyName] = JoyStickStatus.End;
                }
                //離したあとなら削除
                else if (joyStickStatusList[keyName] == JoyStickStatus.End)
                {
                    joyStickStatusList.Remove(keyName);
                }
            }
        }
    }

    /// <summary>
    /// True only in the Begin state, the first active step.
    /// </summary>
    bool JoyStickDown(KeyConfigName keyName)
    {
        if (joyStickStatusList.ContainsKey(keyName))
        {
            if (joyStickStatusList[keyName] == JoyStickStatus.Begin)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only in the Press state, so never on the first active step.
    /// </summary>
    bool JoyStickPress(KeyConfigName keyName)
    {
        if (joyStickStatusList.ContainsKey(keyName))
        {
            if (joyStickStatusList[keyName] == JoyStickStatus.Press)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only in the End state, the step after the axis stops being active.
    /// </summary>
    bool JoyStickUp(KeyConfigName keyName)
    {
        if (joyStickStatusList.ContainsKey(keyName))
        {
            if (joyStickStatusList[keyName] == JoyStickStatus.End)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 指定のキーの判定
    /// </summary>
    /// <param name="keyName"></param>
    /// <param name="func"></param>
    /// <returns></returns>
    bool InputCheck(KeyConfigName keyName, Func<KeyCode, bool> func, bool isPad, Func<KeyConfigName, bool> func2)
    {
        // func tests a KeyCode (Input.GetKey, GetKeyDown or GetKeyUp) and func2 reads the matching
        // axis state (JoyStickPress, JoyStickDown or JoyStickUp); the public wrappers pair them.
        // An unknown action name or a null dictionary yields false.
        bool ret = false;

        if (!isPad)
        {
            if (keyconfigDic != null && keyconfigDic.ContainsKey(keyName))
            {
                List<KeyCode> kclist = keyconfigDic[keyName];
                for (int i = 0; i < kclist.Count; i++)
                {
                    KeyCode kcode = kclist[i];
                    // One bound key satisfying func is enough; the remaining keys are not tested.
                    if (func(kcode))
                    {
                        ret = true;
                        break;
                    }
                }
            }
        }
        else
        {
            if (padConfigDic != null && padConfigDic.ContainsKey(keyName))
            {
                PadConfig pad = padConfigDic[keyName];
                if (pad._InputType == PadConfig.InputType.Key)
                {
                    if (func(pad._Key))
                    {
                        ret = true;
                    }
                }
                else if (pad._InputType == PadConfig.InputType.Axis)
                {
                    // The binding's AxisBtnType decides which sign counts as active: Positive
                    // needs a value above 0, Negative below 0, None any non-zero value. Example:
                    // Vertical at -0.4 activates the Negative binding MoveB but leaves the
                    // Positive binding MoveF inactive.
                    float value = Input.GetAxis(pad._Axis);
                    if (value > 0.0f && pad._AxisBtnType == AxisButtonType.Positive)
                    {
                        // The state is advanced before func2 reads it, so the first active query
                        // already reports Begin.
                        JoyStickStatusCheck(keyName, true);
                        if (func2(keyName))
                        {
                            ret = true;
                        }
                    }
                    else if (value < 0.0f && pad._AxisBtnType == AxisButtonType.Negative)
                    {
                        JoyStickStatusCheck(keyName, true);
                        if (func2(keyName))
                        {
                            ret = true;
                        }
                    }
                    else if (pad._AxisBtnType == AxisButtonType.None && value != 0.0f)
                    {
                        JoyStickStatusCheck(keyName, true);
                        if (func2(keyName))
                        {
                            ret = true;
                        }
                    }
                    else
                    {
                        // Here func2 reads the state before it is advanced, so the first inactive
                        // query still reports the previous state (Press keeps GetKey true once
                        // more), and End is only seen by the next inactive query, which then
                        // removes the entry.
                        if (func2(keyName))
                        {
                            ret = true;
                        }
                        JoyStickStatusCheck(keyName, false);
                    }
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Returns a signed analog value for a pad binding, 0 when nothing is bound or active. A
    /// pressed Key binding gives 1 when its AxisBtnType is Positive and -1 otherwise, including
    /// None. An Axis binding returns the raw value when its sign matches the binding, so a Negative
    /// binding reports negative numbers such as -0.7, and None passes any value. joyStickStatusList
    /// is not touched.
    /// </summary>
    float InputPadGetFloat(KeyConfigName keyName, Func<KeyCode, bool> func)
    {
        float ret = 0.0f;
        if (padConfigDic == null)
        {
            return 0.0f;
        }
        if (padConfigDic.ContainsKey(keyName))
        {
            PadConfig pad = padConfigDic[keyName];
            if (pad._InputType == PadConfig.InputType.Key)
            {
                if (func(pad._Key))
                {
                    ret = pad._AxisBtnType == AxisButtonType.Positive ? 1.0f : -1.0f;
                }
            }
            else if (pad._InputType == PadConfig.InputType.Axis)
            {
                float value = Input.GetAxis(pad._Axis);
                if (value > 0.0f && pad._AxisBtnType == AxisButtonType.Positive)
                {
                    ret = value;
                }
                else if (value < 0.0f && pad._AxisBtnType == AxisButtonType.Negative)
                {
                    ret = value;
                }
                else if (pad._AxisBtnType == AxisButtonType.None)
                {
                    ret = value;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// 値の判定
    /// </summary>
    /// <param name="keyName"></param>
    /// <returns></returns>
    public bool GetKey(KeyConfigName keyName, bool isPad)
    {
        // Held: keys through Input.GetKey, axes through the Press state, which is false on the
        // first active query (Begin).
        return InputCheck(keyName, Input.GetKey, isPad, JoyStickPress);
    }

    public bool GetKeyDown(KeyConfigName keyName, bool isPad)
    {
        return InputCheck(keyName, Input.GetKeyDown, isPad, JoyStickDown);
    }

    public bool GetKeyUp(KeyConfigName keyName, bool isPad)
    {
        return InputCheck(keyName, Input.GetKeyUp, isPad, JoyStickUp);
    }

    /// <summary>
    /// Reads only the pad binding; keyboard bindings are ignored.
    /// </summary>
    public float GetPadKeyValue(KeyConfigName keyName)
    {
        return InputPadGetFloat(keyName, Input.GetKey);
    }

    public bool IsAxis(KeyConfigName keyName)
    {
        if (padConfigDic == null)
        {
            return false;
        }
        if (!padConfigDic.ContainsKey(keyName))
        {
            return false;
        }
        bool ret = false;
        PadConfig pad = padConfigDic[keyName];
        if (pad._InputType == PadConfig.InputType.Axis)
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// 任意のキーを取得
    /// </summary>
    /// <returns></returns>
    public bool GetAnyKey(ref KeyCode key)
    {
        // Scans every KeyCode enum value in declaration order and writes the first one pressed
        // this frame into key; key is left unchanged when nothing matches.
        bool ret = false;
        if (Input.anyKeyDown)
        {
            foreach (KeyCode kcode in Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(kcode))
                {
                    ret = true;
                    key = kcode;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// 任意のパッド入力軸を取得
    /// </summary>
    public bool GetAnyAxis(ref string axisName, ref AxisButtonType axisType)
    {
        // Writes the first axis in AXIS_NAME order with a non-zero value and its direction;
        // axisName and axisType stay unchanged when every axis reads 0.
        bool ret = false;
        for (int i = 0; i < AXIS_NAME.Length; i++)
        {
            string axis = AXIS_NAME[i];
            float axisValue = Input.GetAxis(axis);
            if (axisValue > 0.0f)
            {
                axisName = axis;
                axisType = AxisButtonType.Positive;
                ret = true;
                break;
            }
            if (axisValue < 0.0f)
            {
                axisName = axis;
                axisType = AxisButtonType.Negative;
                ret = true;
                break;
            }
        }
        return ret;
    }
}
