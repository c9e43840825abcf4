/*
 * Shows one large message dialog at a time as a scene singleton, driven by requests queued in
 * DialogRequestManager. Button objects and the animator register themselves through telegram
 * handlers, and Init_Animator sets the static instance. setActive queues a request whose coroutine
 * waits until the startup close in checkFinishInit has run, then ExecuteDialog fills the labels,
 * shows only the configured buttons and stores their actions in callbacks. requestFlag stays true
 * from the IN animation until a close clears it, which lets the queued coroutine finish, while
 * button presses reach the stored actions through _Execute_Dialog_Action_Of_Selector.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダイアログ
/// </summary>
public class LargeDialogController : BRINENEX_Animator_Controll
{
    #region enum

    /// <summary>
    /// 状態変数
    /// </summary>
    public enum ActiveStatus
    {
        /// <summary>
        /// Enable and Disable pass these values as the index to GetSetting.
        /// </summary>
        Enable = 0,
        Disable = 1,
    }

    /// <summary>
    /// Each name must match a child object's name, because label and head_label search for the
    /// child by the name's ToString().
    /// </summary>
    public enum Areaname{
        dialog_message_title,
        dialog_message_text
    }
    

    #endregion

    #region inspacter
	public UIPanel panel;
    #endregion

    #region singleton

    private static LargeDialogController __instance;

    public static LargeDialogController instance
    {
        get
        {
            return __instance;
        }
        set
        {
            __instance = value;
        }
    }
    #endregion

	/// <summary>
	/// True only when the singleton exists and its own GameObject is active; the state of its
	/// parents is not checked.
	/// </summary>
	public static bool IsActiveMyDialog
	{
		get{
			return instance != null && instance.gameObject.activeSelf;
		}
	}
	[ContextMenu("debug. IsActiveMyDialog")]
	void _IsActiveDialog(){
		Debug.Log(IsActiveMyDialog);
	}
    #region property

    /// <summary>
    /// Init fills this with one entry per selector, taken from the button object's name.
    /// ExecuteDialog indexes it for every selector, so each selector needs a registered button
    /// before a dialog is shown.
    /// </summary>
    private Dictionary<DialogController.selector, GameObject> buttons
        = new Dictionary<DialogController.selector, GameObject>();
    private UILabel _label = null;
    public UILabel label
    {
        get
        {
            // The child is looked up once and cached. While no instance is set, this returns null
            // and tries again on the next read.
            if (_label == null && instance != null)
            {
                _label = LoadUri.getChild<UILabel>(gameObject, Areaname.dialog_message_text.ToString(), true);
            }
            return _label;
        }
    }
    private UILabel _head_label = null;
    public UILabel head_label
    {
        get
        {
            if (_head_label == null && instance != null)
            {
                _head_label = LoadUri.getChild<UILabel>(gameObject, Areaname.dialog_message_title.ToString(), true);
            }
            return _head_label;
        }
    }
    /// <summary>
    /// Holds the help button's telegram Parameter, which the help action later copies into the
    /// banner's SubCategory.
    /// </summary>
    [SerializeField]
    private string webview_help;
    [SerializeField]
    private GameObject dialoginstance;
    /// <summary>
    /// Set after checkFinishInit has closed the dialog at startup; setActiveRequest opens nothing
    /// before then.
    /// </summary>
    [SerializeField]
    public bool finishInitChecked = false;
    #endregion

    #region Animator

    [ContextMenu("2.IN")]
    void playIN() { setBool(BRINENEX_Animator_Controll.types.IN); }

    [ContextMenu("3.OUT")]
    void playOUT() { setBool(BRINENEX_Animator_Controll.types.OUT); }
    #endregion

    private void Awake()
    {
        AwakeType = BRINENEX_Animator_Controll.types.STOP;
        StartCoroutine(checkFinishInit());
    }

	/// <summary>
	/// The panel is found lazily. Once found, it is marked dirty each frame while it is active and
	/// isMecanimEnable is false, and its local position, local scale and world rotation are reset
	/// every frame.
	/// </summary>
	private void LateUpdate(){
		if(!panel){
			panel = gameObject.GetComponentInChildren<UIPanel>();
		}else{
			if(panel.isActiveAndEnabled && !isMecanimEnable){
				panel.SetDirty();
			}
			panel.transform.localPosition 	= Vector3.zero;
			panel.transform.localScale 		= Vector3.one;
			panel.transform.rotation 		= Quaternion.Euler(Vector3.zero);
		}
	}

    public bool isActiveDialog = false;
    /// <summary>
    /// Yields every frame until the background frame reports that progress is finished, then closes
    /// the dialog. Close does nothing without an instance, and ExecuteDialogAnimate returns early
    /// if the dialog is already inactive.
    /// </summary>
    private IEnumerator checkFinishInit()
    {
        while (!BackGroundFrame.getInstance().isProgressFinish)
        {
            yield return true;
        }

        Close();

        finishInitChecked = true;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="obj"></param>
    private void Init(VALVORIASendMessageTelegram args)
    {
        // Enum.Parse throws if the button object's name is not a selector name, and Add throws if
        // two buttons share a name.
        DialogController.selector type = (DialogController.selector)Enum.Parse(typeof(DialogController.selector), args.gameObject.name);
        buttons.Add(type, args.gameObject);
        if (type == DialogController.selector.help) webview_help = args.Parameter;
    }

    private void Init_Animator(VALVORIASendMessageTelegram args)
    {
        // Registers this object as the singleton and as the request manager's dialog. Every
        // Rigidbody under the sender is frozen, so physics cannot move the dialog's parts.
        instance = this;
        DialogRequestManager.getInstance().dialog = this;
        Rigidbody[] rigidbody = args.gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rig in rigidbody)
        {
            rig.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    private void Attach_DialogInstance(VALVORIASendMessageTelegram args)
    {
        dialoginstance = args.gameObject;
    }

    /// <summary>
    /// Runs the stored action for a button. err_ok, no and submit are treated as final: the
    /// callbacks are cleared and the manager is told a choice was made. Other selectors, such as
    /// help, keep their callbacks.
    /// </summary>
    public static void _Execute_Dialog_Action_Of_Selector(DialogController.selector type)
    {
        if (instance == null) return;
        if (instance.callbacks.ContainsKey(type) == false) return;

        if (instance.callbacks[type] != null)
        {
            instance.callbacks[type]();
        }
        if (type == DialogController.selector.err_ok || type == DialogController.selector.no || type == DialogController.selector.submit)
        {
            instance.ClearCallbackActions();
            DialogRequestManager.Selected();
        }
    }

    public static int setActive(string[] messages, Dictionary<DialogController.selector, DialogController.Customize> setting, DialogRequestManager.Request.RequestType type)
    {
        // The new object's hash code is the request id that is returned to the caller for
        // setActiveFalse.
        int hash = new object().GetHashCode();

        // With no messages the request title is "blank-title", with one it is messages[0], and
        // with two or more {"Error","Retry?"} gives "Error + Retry?".
        string title = "";
        if(messages.Length > 0){
            title = messages.Length <= 1 ? messages[0] : messages[0] + " + "+messages[1];
        }else{
            title = "blank-title";
        }
        // The request is always tagged largemessage. Its function returns the setActiveRequest
        // coroutine, so nothing is shown until the manager runs it.
        DialogRequestManager.Request dataList = new DialogRequestManager.Request(hash, title, () =>
        {
            return setActiveRequest(messages, setting);
        }, DialogRequestManager.Request.RequestType.largemessage);

        DialogRequestManager.Add(dataList);

        return hash;
    }

    /// <summary>
    /// bl is not read; the call always closes the manager's current request, found by its
    /// currentHashCode.
    /// </summary>
    public static void setActive(bool bl, Action callback = null)
    {
        Debug.Log("<color=#ff5500>large dialog close</color>");
        setActiveFalse(DialogRequestManager.getInstance().currentHashCode, callback);

    }

    /// <summary>
    /// ダイアログを閉じるリクエストを反映させます
    /// </summary>
    /// <param name="bl">If set to <c>true</c> bl.</param>
    public static void setActiveFalse(int hash , System.Action callback = null)
    {
        // Unknown ids are ignored. The callback is handed to the manager only when Remove sets
        // popstate to true.
        if (DialogRequestManager.Containts(hash))
        {
            bool popstate = false;
            DialogRequestManager.Remove(hash, ref popstate);
            if (popstate)
            {
                DialogRequestManager.SetCallback(callback);
            }
        }
    }


	/// <summary>
	/// Plays OUT and runs the callback when it ends. A null callback is replaced by an empty
	/// action, so the OUT completion can always call it.
	/// </summary>
	public static void Close(System.Action callback = null){
        Debug.Log("instance: {0}" , instance);

		if(!instance)return;
		lock(instance){
			if(callback == null){ callback = ()=>{}; }
			instance.ExecuteDialogAnimate(false, callback);
		}
	}

    /// <summary>
    /// ダイアログフレームを 生成する
    /// </summary>
    /// <param name="message"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static IEnumerator setActiveRequest(string[] messages, Dictionary<DialogController.selector, DialogController.Customize> setting)
    {
        while (instance == null || !instance.finishInitChecked) yield return true;
        // Reached only after the singleton exists and the startup close is done. The coroutine
        // then yields until requestFlag drops, so it ends when the dialog is closed.
        instance.ExecuteDialog(messages, setting);

        while (instance.requestFlag) yield return true;
    }

    /// <summary>
    /// ダイアログが閉じたかどうかを判定する
    /// </summary>
    /// <returns></returns>
    public IEnumerator checkDisableDialog(System.Action callback)
    {
        // Yields while any request is queued and the dialog is active in the hierarchy. The
        // callback runs on the first frame where either condition is false.
        while (isEntryDialog() && instance.gameObject.activeInHierarchy)
        {
            yield return true;
        }
        callback();
    }

    public static bool isEntryDialog(){
        return DialogRequestManager.Count() > 0;
    }

    /// <summary>
    /// ダイアログ生成処理
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="callback"></param>
    public bool requestFlag = false;

    private void ExecuteDialog(string[] messages,
        Dictionary<DialogController.selector, DialogController.Customize> setting)
    {
        // [0] is the title and [1] is the body; a missing entry is shown as empty.
        string head = messages.Length > 0 ? messages[0] : "";
        string body = messages.Length > 1 ? messages[1] : "";
        Debug.Log("Large ExecuteDialog : {0}/ {1}", head, body);
        SystemBase<AudioManager2>.Instance.ReqSE(AudioClipsetting.CallSE.se_Window.ToString() , Singleton<AudioManager_DefineSetting>.GetInstance().assetBundleCmn);
        
        // Sets requestFlag, raises the screen mask and starts IN before the texts are written.
        lock (instance)ExecuteDialogAnimate(true);

        // ダイアログのメッセージを設定
        head_label.text = string.Format(Define._dialog_head_message_format, head.Trim());
        label.text = string.Format(Define._dialog_message_format, body.Trim());
        // When the body label's parent has a scroll view, resetting it shows a long message from
        // the start.
        UIScrollView scroll = label.transform.parent.GetComponent<UIScrollView>();
        if(scroll){
            scroll.ResetPosition();
        }

        // 設定されたものについコールバックを設定
        ClearCallbackActions();

        // A button is hidden if setting lacks its selector or its text is null; otherwise it is
        // shown with the trimmed text. A non-null action enables the UIImageButton and becomes the
        // callback, with a log action appended. A null action disables the button and stores no
        // callback.
        foreach (string key in Enum.GetNames(typeof(DialogController.selector)))
        {
            DialogController.selector _type = (DialogController.selector)Enum.Parse(typeof(DialogController.selector), key);
            // The indexer throws if a selector has no registered button.
            if (buttons[_type] != null)
            {

                if (!setting.ContainsKey(_type))
                {
                    buttons[_type].SetActive(false);
                    continue;
                }
                buttons[_type].SetActive(true);
                if (setting[_type].action != null)
                {
                    UIImageButton _imageButton = buttons[_type].GetComponentInChildren<UIImageButton>();
                    if (_imageButton != null) _imageButton.enabled = true;

                    callbacks[_type] = setting[_type].action;
                    Debug.Log("large ActionOfYes");
                    callbacks[_type] += () =>
                    {
                        Debug.Log("ActionOfYes @ Large Dialog");
                    };
                }
                else
                {
                    UIImageButton _imageButton = buttons[_type].GetComponentInChildren<UIImageButton>();
                    if (_imageButton != null) _imageButton.enabled = false;
                }
                if (setting[_type].text != null)
                {
                    UILabel _label = buttons[_type].GetComponentInChildren<UILabel>();
                    if (_label != null) _label.text = setting[_type].text.Trim();
                }
                else
                {
                    buttons[_type].SetActive(false);
                }

            }
        }
        // When any action was stored, the help button is hidden and the help callback is replaced.
        // The new callback hides the dialog, opens a web banner state for webview_help, and shows
        // the dialog again with IN once that state is added.
        if (callbacks.Count > 0)
        {
            buttons[DialogController.selector.help].SetActive(false);
            BannerList webviewsetting = new BannerList();
            webviewsetting.SubCategory = webview_help;

            callbacks[DialogController.selector.help] = () =>
            {
                if (instance)
                {
                    instance.gameObject.SetActive(false);
                }

                LLState_WebPageBanner state = new LLState_WebPageBanner(webviewsetting , false);
                //ステートのアディション後に呼ばれます
                state.AddCallback = () =>
                {
					instance.gameObject.SetActive(true);
					instance.setBool(BRINENEX_Animator_Controll.types.IN, () =>
					{
                        instance.panel.SetDirty();
					}, true);
                };

                BackGroundFrame.additive_state = state;
                return;
            };
        }
    }

    private void ExecuteDialogAnimate(bool bl, Action callback = null)
    {
        Debug.Log("<color=#ff5500>large dialog {0}</color>",bl);
        // requestFlag is written before the early return. A close on an inactive dialog therefore
        // still releases a waiting setActiveRequest, but its callback never runs.
        requestFlag = bl;

		if( !bl && !IsActiveMyDialog ){
			return;
		}
		// The same key is passed when the mask is raised on open and when it is lowered on close,
		// so the two calls pair up.
		string hundle = "LargeDialogController.ExecuteDialogAnimate";
        gameObject.SetActive(true);

        if (bl)
        {
			Debug.Log("***ScreenMaskController.setActive : LargeDialogController.ExecuteDialogAnimate 473 : true : key="+hundle);
			ScreenMaskController.setActive(true, hundle);
            setBool(types.IN, () =>
            {
                instance.panel.SetDirty();
            }, true);
        }
        else
        {
            // The callback and the mask release both wait until OUT has finished.
            setBool(types.OUT, () => {
                if(callback == null){callback = ()=>{};}
                callback();
                Debug.Log("***ScreenMaskController.setActive : LargeDialogController.ExecuteDialogAnimate 487 : false : key="+hundle);
                ScreenMaskController.setActive(false, hundle);
            }, true);

        }
    }

    protected void ClearCallbackActions()
    {
        callbacks.Clear();
    }

    public Dictionary<DialogController.selector, Action> callbacks = new Dictionary<DialogController.selector, Action>();

    #region FadeIn/FadeOut

    /// <summary>
    /// This key is separate from the one in ExecuteDialogAnimate and is used only by Play.
    /// </summary>
    static string hundle = "LargeDialogController.Play.toScreenMaskController";
    /// <summary>
    /// Shows the target, sets the mask, and waits 1.5 times the tween time (0.4 s gives 0.6 s). The
    /// target is then hidden unless tomasking is true.
    /// </summary>
    protected virtual IEnumerator Play(NGUIUtil_TweenController.Setting setting, bool tomasking = false)
    {
        setting.target.SetActive(true);
		Debug.Log("***ScreenMaskController.setActive : LargeDialogController.Play 519 : "+tomasking+" : key="+hundle);
		ScreenMaskController.setActive(tomasking, hundle);
        yield return new WaitForSeconds(setting.time * 1.5f);
        if (tomasking == false) setting.target.SetActive(false);
    }

    /// <summary>
    /// Enable and Disable need a subclass to override GetSetting, because the base returns null and
    /// Get reads that object's fields.
    /// </summary>
    protected virtual NGUIUtil_TweenController.Setting Enable()
    {
        return Get(GetSetting((int)ActiveStatus.Enable));
    }

    protected virtual NGUIUtil_TweenController.Setting Disable()
    {
        return Get(GetSetting((int)ActiveStatus.Disable));
    }

    /// <summary>
    /// Hidden and Unconcealed reuse Disable and Enable with a time of 0, so the change happens at
    /// once.
    /// </summary>
    protected virtual NGUIUtil_TweenController.Setting Hidden()
    {
        NGUIUtil_TweenController.Setting setting = Disable();
        setting.time = 0f;
        return setting;
    }

    protected virtual NGUIUtil_TweenController.Setting Unconcealed()
    {
        NGUIUtil_TweenController.Setting setting = Enable();
        setting.time = 0f;
        return setting;
    }

    protected virtual DialogController.DialogSetting GetSetting(int index)
    {
        return null;
    }

    /// <summary>
    /// Copies the dialog setting into a tween setting and uses tween_type for all three ease
    /// entries.
    /// </summary>
    public static NGUIUtil_TweenController.Setting Get(DialogController.DialogSetting setting)
    {
        NGUIUtil_TweenController.Setting set = new NGUIUtil_TweenController.Setting();
        set.target = setting.target;
		set.alpha_target = setting.alpha_target;
        set.time = setting.tween_movetime;
        set.pos = setting.pos;
        set.scale = setting.tween_scale;
        set.alpha = setting.tween_alpha;
        set.easetypes = new iTween.EaseType[] { setting.tween_type, setting.tween_type, setting.tween_type};
        return set;
    }

    #endregion

    /// <summary>
    /// Needs an instance. supportEncoding is set on the body label only, not on the title.
    /// </summary>
    public static void StaticChangeUseEncoding(bool use_encode){
        instance.ChangeUseEncording(use_encode);
    }

    private void ChangeUseEncording(bool use_encode)
    {
        label.supportEncoding = use_encode;
    }
}
