/*
 * Shows the issued ID's limit, uid and password, and sends them as mail text. On Start, each
 * attached object checks its own GameObject name. For the three known label names, it caches its
 * UILabel in a static field and fills it from APEvent_Lobby_OtherIdIssued. An object named "Label"
 * gets a localized message instead. SetData refreshes all three cached labels, so it changes them
 * only once every one of them has been set by Start.
 */
using System;
using UnityEngine;

internal class APEvent_Lobby_OtherIdResult : APEvent_Lobby_ChildBase
{
    /// <summary>
    /// The fields are static so that static SetData can reach labels cached by separate component
    /// instances.
    /// </summary>
    private static UILabel m_label_limit;

    private static UILabel m_label_uid;

    private static UILabel m_label_password;

    protected override Type backState()
    {
        return typeof(LLState_Lobby_OtherIdIssued);
    }

    private void Event_Select_Copy()
    {
        // The message arguments are, in order: line feed, uid, code, then expiration converted by
        // GetJstTime and formatted as month, day and HH:mm.
        object[] args = new object[]
        {
            SocialMail.linefeed,
            APEvent_Lobby_Other.id_issue.uid,
            APEvent_Lobby_Other.id_issue.code,
            APEvent_Lobby_Other.id_issue.expiration.GetJstTime().ToString("M月d日HH:mm"),
        };
        string text = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "APEvent_Lobby_OtherIdResult.Event_Select_Copy", args);
        SocialMail.Send(text);
    }

    private void Start()
    {
        if (base.name.Equals("Label_limit"))
        {
            APEvent_Lobby_OtherIdResult.m_label_limit = base.gameObject.GetComponentInChildren<UILabel>();
            APEvent_Lobby_OtherIdResult.m_label_limit.text = APEvent_Lobby_OtherIdIssued.SetLimitDate();
        }
        if (base.name.Equals("Label_id"))
        {
            APEvent_Lobby_OtherIdResult.m_label_uid = base.gameObject.GetComponentInChildren<UILabel>();
            APEvent_Lobby_OtherIdResult.m_label_uid.text = APEvent_Lobby_OtherIdIssued.SetUid();
        }
        if (base.name.Equals("Label_password"))
        {
            APEvent_Lobby_OtherIdResult.m_label_password = base.gameObject.GetComponentInChildren<UILabel>();
            APEvent_Lobby_OtherIdResult.m_label_password.text = APEvent_Lobby_OtherIdIssued.SetPassword();
        }
        // Unlike the cases above, this uses GetComponent on the object itself and checks the
        // result, so the text is set only if a UILabel is present.
        if (base.name.Equals("Label"))
        {
            UILabel component = base.gameObject.GetComponent<UILabel>();
            if (component)
            {
                component.text = Messages.get(LocationEntityBase<Lobby_Other>.getInstance().transform, "OtherIdIssued.SetLabel", null);
            }
        }
    }

    public static void SetData()
    {
        // Returns without change if any label is still unset, as happens before all three Starts
        // have run.
        if (APEvent_Lobby_OtherIdResult.m_label_limit == null || APEvent_Lobby_OtherIdResult.m_label_uid == null || APEvent_Lobby_OtherIdResult.m_label_password == null)
        {
            return;
        }
        APEvent_Lobby_OtherIdResult.m_label_limit.text = APEvent_Lobby_OtherIdIssued.SetLimitDate();
        APEvent_Lobby_OtherIdResult.m_label_uid.text = APEvent_Lobby_OtherIdIssued.SetUid();
        APEvent_Lobby_OtherIdResult.m_label_password.text = APEvent_Lobby_OtherIdIssued.SetPassword();
    }
}
