/*
 * Gives game code one place to query bound actions: SetUp creates and loads a KeyConfig, and the
 * query methods forward to it. Setting IsInvalidInput blocks the action queries and both GetAxis
 * overloads, making them return false or 0; IsAxis and IsConnectPad ignore it. Before SetUp runs,
 * the action queries return false or 0.
 */
using UnityEngine;

public class PCInputManager : SingletonByMonoBehaviour<PCInputManager>
{

    KeyConfig keyConfig;

    /// <summary>
    /// While true, GetKey, GetKeyDown, GetKeyUp and both GetAxis overloads report no input.
    /// </summary>
    private bool mIsInvalidInput = false;

    public bool IsInvalidInput
    {
        get { return mIsInvalidInput; }
        set { mIsInvalidInput = value; }
    }

    /// <summary>
    /// Must run before queries give results. Calling it again reloads bindings into a new KeyConfig
    /// and drops the axis press state held by the old one.
    /// </summary>
    public void SetUp()
    {        
        keyConfig = new KeyConfig();
        keyConfig.LoadKeyConfigFile();
    }

    public bool GetKey(KeyConfigName keyName, bool isPad = false)
    {
        if (IsInvalidInput)
        {
            return false;
        }

        if (InvalidInputCheck(keyName))
        {
            return false;
        }

        bool ret = false;

        if (keyConfig != null)
        {
            // isPad chooses the pad binding over the keyboard one; the two are never combined.
            return keyConfig.GetKey(keyName, isPad);
        }

        return ret;
    }

    public bool GetKeyDown(KeyConfigName keyName, bool isPad = false)
    {
        if (IsInvalidInput)
        {
            return false;
        }

        if (InvalidInputCheck(keyName))
        {
            return false;
        }

        bool ret = false;
        
        if (keyConfig != null)
        {
            return keyConfig.GetKeyDown(keyName, isPad);
        }

        return ret;
    }

    public bool GetKeyUp(KeyConfigName keyName, bool isPad = false)
    {
        if (IsInvalidInput)
        {
            return false;
        }

        if (InvalidInputCheck(keyName))
        {
            return false;
        }

        bool ret = false;

        if (keyConfig != null)
        {
            return keyConfig.GetKeyUp(keyName, isPad);
        }

        return ret;
    }

    /// <summary>
    /// パッドの入力値
    /// </summary>
    /// <param name="keyName"></param>
    /// <returns></returns>
    public float GetAxis(KeyConfigName keyName)
    {
        if (IsInvalidInput)
        {
            return 0.0f;
        }

        if (InvalidInputCheck(keyName))
        {
            return 0.0f;
        }

        float ret = 0.0f;

        if (keyConfig != null)
        {
            return keyConfig.GetPadKeyValue(keyName);
        }

        return ret;
    }

    /// <summary>
    /// 入力軸の値
    /// </summary>
    public float GetAxis(string keyName)
    {
        // Reads a raw input axis by name, bypassing the bindings; only IsInvalidInput applies.
        if (IsInvalidInput)
        {
            return 0.0f;
        }

        return Input.GetAxis(keyName);
    }

    public bool IsAxis(KeyConfigName keyName)
    {
        if (keyConfig == null)
        {
            return false;
        }
        return keyConfig.IsAxis(keyName);
    }

    /// <summary>
    /// パッドが接続されているか判定
    /// </summary>
    /// <returns>
    /// 接続されているならtrue, 接続されていないならfalse
    /// </returns>
    public bool IsConnectPad()
    {
        // Only the first joystick slot is checked; an empty name there counts as no pad even if
        // later slots have names.
        string[] jName = Input.GetJoystickNames();
        if (jName == null)
        {
            return false;
        }
        if (jName.Length < 1)
        {
            return false;
        }
        if (string.IsNullOrEmpty(jName[0]))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns false for every key, so it never blocks a query.
    /// </summary>
    private bool InvalidInputCheck(KeyConfigName key)
    {
        bool ret = false;

        return ret;
    }
}
