/*
 * Serializable holder of invite top values as public auto-properties, paired with its JSON type
 * through an empty getter subclass.
 */
using UnityEngine;
using System;
using LitJson;

[System.Serializable]
public class InviteTopData : ISetting
{
    // ゲームユーザーID
    public string gameuserId{ get; set;}
    
    // ユーザーの一意のID
    public long userUid{ get; set;}

    public int numInvite{ get; set;}
    
    // フレンドが報酬を受け取っているか
    public bool received{ get; set;}

    public int inviteStatus{ get; set;}

    // webview用のspace_id
    public string webviewSpaceId{ get; set;}

}

/// <summary>
/// Adds no members; it only fixes the generic arguments.
/// </summary>
public class InviteTopDataGetter: ISettingGetter<JsonData_GetInviteTopData, InviteTopData>
{
}
