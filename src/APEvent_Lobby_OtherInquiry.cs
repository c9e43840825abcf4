/*
 * Handles the lobby inquiry screen. It composes a support mail carrying the player's ID, nickname
 * and device details, shows and copies the user ID, opens the FAQ state, and opens a web page
 * whose query string carries the saved ID, nickname, app version, device and OS. Every text,
 * address and URL comes from Messages.get under a key named after the method. Several of those
 * results are comma-separated and read by position, so the field order in the texts must match the
 * indexes used here. Back navigation returns to LLState_Lobby_Other.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// ver3.5.0 - ユーザーID、端末情報追加
/// </summary>
class APEvent_Lobby_OtherInquiry : APEvent_Lobby_ChildBase
{
    void Event_Select_Send()
    {
        var profile = ParameterUserProfile.OwnerProfile;
        // The argument array is positional, so its order must match the placeholders in the
        // message text. The formatted text is split on commas and only its first three fields are
        // read, as address, title and body. Any comma in the formatted text, including one inside
        // a substituted value such as the nickname, starts a new field.
        var info = Messages.get(
            LocationEntityBase<Lobby_Other>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.Event_Select_Send",
            new object[] { 
                SocialMail.linefeed, System.DateTime.Now.ToString("yyyy年M月d日HH時mm分ss秒"),
                profile.userUidD12, profile.nickname, SystemInfo.operatingSystem, string.Empty,
                SystemInfo.deviceModel, SystemInfo.deviceName, SystemInfo.deviceType,
                SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize, Screen.width, Screen.height }).Split(',');
        string address = info[0];
        string title = info[1];
        string body = info[2];
        string sendText = SendMail_Common();
        SocialMail.Send(address, title, body + sendText);
    }

    /// <summary>
    /// Android 版に記載
    /// </summary>
    string SendMail_Common()
    {
        return Messages.get(
            LocationEntityBase<Lobby_Other>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.SendMail_Common");
    }

    /// <summary>
    /// iOS 版に記載
    /// </summary>
    string SendMail_iOS()
    {
        return Messages.get(
            LocationEntityBase<Lobby_Other>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.SendMail_iOS");
    }

    void Event_Select_Faq()
    {
        BackGroundFrame.additive_state = new LLState_Lobby_OtherFaq(null);
    }

    /// <summary>
    /// ver3.7.0 - バックアドレス変更
    /// </summary>
    protected override Type backState()
    {
        return typeof(LLState_Lobby_Other);
    }

    /// <summary>
    /// ver3.5.0 - ユーザーID追加
    /// </summary>
    void Start()
    {
        // Start runs on every object carrying this component, but only the one named Label_notice
        // gets its UILabel text replaced with the message formatted with the user ID.
        if (name.Equals("Label_notice"))
        {
            string userId = ParameterUserProfile.OwnerProfile.userUidD12;
            string info = Messages.get(
                LocationEntityBase<Lobby_Other>.getInstance().transform,
                "APEvent_Lobby_OtherInquiry.Start",
                new object[] { userId });
            gameObject.GetComponent<UILabel>().text = info;
        }
    }

    /// <summary>
    /// ver3.5.0 - ユーザーIDコピー
    /// </summary>
    void Event_UserId_Copy()
    {
        string userId = ParameterUserProfile.OwnerProfile.userUidD12;
        string[] info = Messages.get(
            LocationEntityBase<Lobby_Other>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.Event_UserId_Copy",
            new object[] { userId }).Split(',');
        
        // The ID goes to the clipboard before the dialog opens. info[0] and info[1] become the
        // dialog texts, and info[2] labels its single center button, which only closes the dialog.
        AndroidTools.SetClipBoard(userId);
        
        DialogController.setActive(
            new string[] { info[0], info[1] },
            new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>() { 
                { DialogController.selector.center, new DialogController.Customize {
                    text = info[2],
                    action = () => {
                        DialogController.setActive(false);
                    }
                }}
            },
            DialogRequestManager.Request.RequestType.message);
    }
    /// <summary>
    /// ver3.8.0 - URLに飛ぶ
    /// ver3.8.4 - デバイス、OSの情報付加
    /// </summary>
    void Event_Jump_Page()
    {
        // ID、ニックネームを取得する
        var save = LocationDefault<BackGroundFrame>.getSaveInstance();
        var userInfo = save.Read<Savedata_OtherSettings>();
        // Without saved settings no page is opened; the method logs an error and stops.
        if(userInfo == null)
        {
            Debug.LogError("ユーザー情報がありません");
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The Android base URL is used, and query values are appended as they are. Escaping
        // happens when the string goes through Uri, whose AbsoluteUri gives the escaped form; for
        // example, a space in the nickname becomes %20. If the assembled text is not an absolute
        // URI, the Uri constructor throws and nothing opens.
        sb.Append(GetUrl_Android());
        sb.AppendFormat("/?userid={0}", userInfo.UserID);
        sb.AppendFormat("&nickname={0}", userInfo.NickName);
        sb.AppendFormat("&app_version={0}", Application.version);
        sb.AppendFormat("&device={0}", SystemInfo.deviceModel);
        sb.AppendFormat("&os_version={0}", SystemInfo.operatingSystem);

        Uri uri = new Uri(sb.ToString());
        Application.OpenURL(uri.AbsoluteUri);
    }

    /// <summary>
    /// ver3.8.0 - iPhone用URL取得
    /// </summary>
    string GetUrl_iPhone()
    {
        return Messages.get(
            LocationEntityBase<BackGroundFrame>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.GetUrl_iPhone");
    }
    /// <summary>
    /// ver3.8.0 - android用URL取得
    /// </summary>
    string GetUrl_Android()
    {
        return Messages.get(
            LocationEntityBase<BackGroundFrame>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.GetUrl_Android");
    }

    /// <summary>
    /// ver3.8.0 - AndApp用URL取得
    /// </summary>
    string GetUrl_AndApp()
    {
        return Messages.get(
            LocationEntityBase<BackGroundFrame>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.GetUrl_AndApp");
    }

    /// <summary>
    /// ver3.8.0 - V-MODE用URL取得 ※共通
    /// </summary>
    string GetUrl_Common()
    {
        return Messages.get(
            LocationEntityBase<BackGroundFrame>.getInstance().transform,
            "APEvent_Lobby_OtherInquiry.GetUrl_Common");
    }
}
