/*
 * Routes the key-configuration screen's button events to the OtherKeyConfigTop singleton, which
 * does the saving, resetting, item selection and keyboard or pad list switching; back returns to
 * LLState_Lobby_Other.
 */
using UnityEngine;
using System;

/// <summary>
/// ver3.3.0 - キーコンフィグ設定画面 表示処理
/// </summary>
public class APEvent_Lobby_OtherKeyConfig : APEvent_Lobby_ChildBase
{
    protected override Type backState()
    {
        return typeof(LLState_Lobby_Other);
    }

    void Event_Btn_SaveConfig()
    {
        OtherKeyConfigTop.Instance.SaveConfig();
    }
    void Event_Btn_InitConfig()
    {
        OtherKeyConfigTop.Instance.InitConfigDialog();
    }

    void Event_ListItem_Touch()
    {
        // The parent of the touched object, not the object itself, is passed as the selected item.
        OtherKeyConfigTop.Instance.SelectItem( gameObject.GetParent() );
    }
    void Event_On_Keyboard()
    {
        OtherKeyConfigTop.Instance.ChangeListKeyboard();
    }
    void Event_On_Pad()
    {
        OtherKeyConfigTop.Instance.ChangeListPad();
    }
}
