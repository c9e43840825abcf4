using UnityEngine;
using System;

/// <summary>
/// ver3.0.0 - ストーリーモードにある、ハイスコア表示
/// verX.X.X - ストーリーモード廃止      
/// </summary>
class APEvent_Lobby_OtherMissionListStory : APEvent_Lobby_ChildBase
{
    private enum MessageID
    {
        DIALOG_TITLE,           // ダイアログのタイトル
        DIALOG_CONF,            // ダイアログの確認メッセージ
        DIALOG_OK,              // ダイアログのOKボタン
        DIALOG_No,              // ダイアログのNoボタン
        DIALOG_ERR,             // ダイアログのエラーメッセージ
    }

    /// <summary>
    /// ver3.7.0 - バックアドレス変更
    /// </summary>
	protected override Type backState()
    {
        // Back returns to the Other menu state.
        return typeof(LLState_Lobby_Other);
    }

    /// <summary>
    /// Sends the chosen title; once the server takes it, it is the one in use.
    /// </summary>
    void Event_DegreeSetting()
    {
        OtherDegreeTop top = OtherDegreeTop.Instance;
        LoadJsons_ChangeUserTitle change = gameObject.AddComponent<LoadJsons_ChangeUserTitle>();
        change.title_id = top.m_Select_ID;
        change.onFinish = () => { top.ChangeTitle(change.title_id); };
    }
    void Event_DegreeList_Touch()
    {
        Debug.Log("Event_DegreeList_Touch");
        // The touched object's name tells OtherDegreeTop which entry was touched.
        OtherDegreeTop.Instance.TouchItem(gameObject.name);
    }
}
