/*
 * Hands UI prefab objects over to the sequence system and reacts to touches and button presses
 * during a sequence. Each attach handler registers the object from the telegram under one category
 * through the static ISequenceHundle.setCharaceter, keyed by the telegram's element. The skip
 * button is the exception: it only gets a UIPanel for draw depth. Touch handlers share the log
 * panel's active state: a screen touch either closes the log or marks the sequencer as touched.
 */
using UnityEngine;

internal class APEvent_VSequence_UI : AttachPrefabEvent_Base
{
    #region context data
    //! object pointer static
    public static ISequenceHundle sequencer = null;
    #endregion

    #region constructor
    /*!
      @brief コンストラクタ
    */
    public APEvent_VSequence_UI()
    {
    }
    #endregion

    #region attach API
    //! メッセージウインドウのアタッチ
    private void Attach_MessageWindow(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.message, args.element, args.gameObject);
    }

    //! プレイヤー名エリアのアタッチ
    private void Attach_PlayerNameArea(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.playername, args.element, args.gameObject);
    }

    //! キャラクターのアタッチ
    private void Attach_Charancter(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.chara, args.element, args.gameObject);
    }

    //! ログボタンのアタッチ
    private void Attach_LogButton(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.logbutton, args.element, args.gameObject);
    }

    //! ログ内容のアタッチ
    private void Attach_LogWindow(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.logwindow, args.element, args.gameObject);
    }

    //! NEXTアイコンのアタッチ
    private void Attach_NextIcon(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.nexticon, args.element, args.gameObject);
    }

    //! スキップボタンのアタッチ
    private void Attach_SkipButton(VALVORIASendMessageTelegram args)
    {
        if (args.gameObject.GetComponent<UIPanel>() == null)
        {
            // A panel is added only when none exists, so a repeated attach keeps the first depth;
            // Parameter "10" gives depth 10, and a non-numeric Parameter makes int.Parse throw.
            args.gameObject.AddComponent<UIPanel>().depth = int.Parse(args.Parameter);
        }
    }

    //! アイキャッチのアタッチ
    private void Attach_EyeCatch(VALVORIASendMessageTelegram args)
    {
        ISequenceHundle.setCharaceter(ISequenceHundle.chara_categ.eyecatch, args.element, args.gameObject);
        // Registered first, then hidden so the eye catch starts inactive.
        args.gameObject.SetActive(false);
    }
    #endregion

    #region event API
    //! 画面がタッチされたときのイベント
    private void Event_The_Touch_Screen()
    {
        if( IsActive() == false )
        {
            return;
        }
        bool v = SequenceLogPanelController.getInstance().gameObject.activeSelf;
        // While the log is open, a touch only closes it and is not passed on to the sequencer.
        if( v == true )
        {
            SequenceLogPanelController.setActive(!v, null);
        }
        else
        {
            sequencer.touched = true;
        }
    }

    //! ログビューがタッチされたときのイベント
    private void Event_The_Touch_LogView()
    {
        StaticEvent_The_Touch_LogView();
    }

    //! ログビューがタッチされたときのイベント（外部からビューを閉じるのに必要）
    public static void StaticEvent_The_Touch_LogView()
    {
        bool v = SequenceLogPanelController.getInstance().gameObject.activeSelf;
        // Toggles the panel: open becomes closed, closed becomes open.
        SequenceLogPanelController.setActive(!v, null);
    }

    //! スキップボタンが選択されたときのイベント
    private void Event_Select_Skip()
    {
        Debug.Log("call Event_Select_Skip");
        ISequenceHundle.executeSkip();
    }

    //! アイキャッチがタッチされたときのイベント
    private void Event_Select_EyeCatch()
    {
    }
    #endregion
}
