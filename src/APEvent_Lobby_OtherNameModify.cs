/*
 * Runs the nickname change flow. The input field starts with the current nickname; the edited text
 * is then either rejected with a message or confirmed, and a confirmed name is sent through
 * LoadJsons_ChangeNickName, after which a result dialog reports the server status. The input is a
 * static field set only by the Start of the object named field_name, so that object must have
 * started before Event_Name_Modify runs on any instance. A screen mask under _MaskKey is raised
 * before the request and lowered when its result arrives.
 */
using System;
using UnityEngine;

class APEvent_Lobby_OtherNameModify : APEvent_Lobby_ChildBase
{
    private static UIInput m_input;

    /// <summary>
    /// The same key raises the mask before sending and lowers it in the result callback, so both
    /// calls must use it.
    /// </summary>
    private static string _MaskKey = "ChangeNickNameInfo";

    void Start()
    {
        if (name.Equals("field_name"))
        {
            m_input = gameObject.GetComponentInChildren<UIInput>();
            m_input.value = ParameterUserProfile.OwnerProfile.nickname;
        }
    }

    /// <summary>
    /// ver3.7.0 - バックアドレス変更
    /// </summary>
	protected override Type backState()
    {
        return typeof(LLState_Lobby_Other);
    }

    void Event_Name_Modify()
    {
        UserProfile _user = ParameterUserProfile.OwnerProfile;
        m_input.value = m_input.value.Trim();
        string label_name = m_input.value;

        // Passing "{0}" and "{1}" as arguments keeps those placeholders in the returned text, so
        // message[1] can be formatted here with the current and the new nickname.
        var message = Messages.get(
            LocationEntityBase<Lobby_Other>.getInstance().transform,
            "APEvent_Lobby_OtherNameModify.Event_Name_Modify",
            new object[] { "{0}", "{1}" }).Split(',');

        message[1] = string.Format(message[1],  _user.nickname, label_name);

        // 1 means confirm; other values pick an error text. The checks run in order, so an
        // unchanged name reports 4 before any length test. A 10-character new name gives 6 and an
        // empty one gives 7, with length counted in UTF-16 chars.
        int _dispID = 1;
        if (_user.nickname.Equals(label_name))
        {
            // 変更なし
            _dispID = 4;
        }
        else if (label_name.Length > 9)
        {
            // 文字数制限
            _dispID = 6;
        }
        else if (String.IsNullOrEmpty(label_name))
        {
            // 無い
            _dispID = 7;
        }

        System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize> buttons;
        // An error gets one center button labelled message[5]; a valid name gets a confirm button
        // (message[2]) and a cancel button (message[3]).
        if (_dispID > 1)
        {
            buttons = new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>() { 
                    { DialogController.selector.center , new DialogController.Customize() {
                        text = message[5],
                        action = () => { DialogController.StaticChangeUseEncoding(true); DialogController.setActive(false); }
                    }}
                };
        }
        else
        {
            buttons = new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>() { 
                    { DialogController.selector.left , new DialogController.Customize() {
                        text = message[2],
                        action = () => {
                            ScreenMaskController.setActive(true, _MaskKey);
                            DialogController.StaticChangeUseEncoding(true);                            
                            // The request starts only after the dialog has closed, through
                            // setActive's callback, with the mask already raised.
                            DialogController.setActive(false, () => { ChangeNickName(label_name); });
                        }
                    } },
                    { DialogController.selector.right , new DialogController.Customize() {
                        text = message[3],
                        action = () => { DialogController.StaticChangeUseEncoding(true); DialogController.setActive(false); }
                    }}
                };
        }

        // Encoding use is turned off while the dialog shows, and each button turns it back on
        // before closing; DispResult keeps the same pairing.
        DialogController.StaticChangeUseEncoding(false);
        DialogController.setActive(message[0], message[_dispID], buttons);
    }

    /// <summary>
    /// 結果ダイアログ表示.
    /// okAction はOKを押された時のコールバック.
    /// </summary>
    private static void DispResult(int result, string[] info, Action<string> okAction = null)
    {
        int dispnum;

        // Maps the server status to a field of info. 0 shows info[1], the listed codes show
        // info[3] to info[7], and any other status shows info[8]. info[0] is the title and info[2]
        // the button label.
        switch (result)
        {
            case 0:      dispnum = 1;       break;
            case 121004: dispnum = 3;       break;
            case 121001: dispnum = 4;       break;
            case 121005: dispnum = 5;       break;
            case 121002: dispnum = 6;       break;
            case 121003: dispnum = 7;       break;
           default:      dispnum = 8;       break;
        }

        var buttons = new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>() { { 
                        DialogController.selector.center , new DialogController.Customize() {
                        text = info[2],
                        action = () => {
                            if ( result == 0 )
                            {
                                // On success, the nickname returned by the server, not the typed
                                // one, is applied to the profile, passed to okAction and stored in
                                // the saved settings that Event_Jump_Page reads.
                                ChangeNickName c = LoadJsons_ChangeNickName.getChangeNickNameResult();
                                // The name entry of the first login has no profile loaded yet;
                                // the login that follows it reads the new name.
                                if (ParameterUserProfile.OwnerProfile != null)
                                {
                                    ParameterUserProfile.OwnerProfile.nickname = c.nickname;
                                    ParameterUserProfile.UploadNameView();
                                }
                                if (okAction != null)
                                {
                                    okAction(c.nickname);
                                }

                                // セーブ側も変更
                                var save = LocationDefault<BackGroundFrame>.getSaveInstance();
                                var userInfo = save.Read<Savedata_OtherSettings>();
                                if (userInfo != null)
                                {
                                    userInfo.NickName = c.nickname;
                                    save.Store(userInfo);
                                }
                            }

                            DialogController.StaticChangeUseEncoding(true);
                            DialogController.setActive(false);
                        } } 
                    } };

        DialogController.StaticChangeUseEncoding(false);
        DialogController.setActive(info[0], info[dispnum], buttons);
    }

    void ChangeNickName(string nickname)
    {
        var message = Messages.get(
            LocationEntityBase<Lobby_Other>.getInstance().transform,
            "APEvent_Lobby_OtherNameModify.DispResult").Split(',');

        ChangeNickNameInfo(nickname, gameObject, message);
    }

    /// <summary>
    /// ver3.7.0 - ニックネームの変更
    /// </summary>
    public static void ChangeNickNameInfo(string nickname, GameObject obj, string[] info, Action<string> okAction = null)
    {
        // Each call adds a new request component to obj. The queue entry's first delegate reports
        // completion through isLoaded, and its second then lowers the mask and shows DispResult
        // with data_status.
        LoadJsons_ChangeNickName id = obj.AddComponent<LoadJsons_ChangeNickName>();
        id.nickname = nickname;

        System.Action callback = () =>
        {
            ScreenMaskController.setActive(false, _MaskKey);
            DispResult(id.data_status, info, okAction);
        };

        QueboxCollection.createQueboxAndAddQue("ChangeNickName",
             () => { return id.isLoaded(); },
             () => { callback(); }
        );
    }
}
