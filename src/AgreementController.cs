/*
 * A terms-of-use dialog with one toggle for the agreement and one for the privacy policy. Attach
 * receives one telegram per UI piece and stores it by the type named in the parameter. Once all
 * seven references are filled, the window hides itself. The static setActive opens or closes the
 * window and sets the callback, and Submit runs that callback only when both toggles are checked.
 * The static members go through the single instance that Awake records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class AgreementController : DialogController {
    /// <summary>
    /// Placeholder that only logs a warning. Each setActive call replaces it.
    /// </summary>
    public System.Action callback = () => { Debug.LogWarning("blank event..."); };
    /// <summary>
    /// Set in Awake. setActive returns without doing anything while it is null.
    /// </summary>
    private static AgreementController instance;
    private enum ObjectTypes {
        None,
        Window,
        Label,
        Submit,
        Webview,
        Agree,
        Policy
    }

    [SerializeField] private UILabel label;
    [SerializeField] private UIPanel panel;
    [SerializeField] private GameObject submit;
    [SerializeField] private GameObject _AgreeWebView;
    [SerializeField] private GameObject _PolicyWebView;
    [SerializeField] private UIToggle _AgreeCheck;
    [SerializeField] private UIToggle _PolicyCheck;

    public static AgreementController getInstance() {
        return instance;
    }

    // Use this for initialization
    void Awake() {
        instance = this;
    }

    public void hidden() {
        NGUIUtil_TweenController.Begin(instance.Hidden(), string.Empty);
    }

    /// <summary>
    /// The first field must be an ObjectTypes name, or Enum.Parse throws. For Webview, a second
    /// field of "agreement" binds the agreement handler. Any other second field binds the privacy
    /// handler. A Webview with no second field is ignored. Pieces may arrive in any order.
    /// </summary>
    void Attach(VALVORIASendMessageTelegram args) {

        string[] I_A = args.Parameter.Trim().Split(',');
        ObjectTypes type = (ObjectTypes)Enum.Parse(typeof(ObjectTypes), I_A[0].Trim());
        switch (type) {
        case ObjectTypes.Window:
            panel = args.gameObject.GetComponentInChildren<UIPanel>();
            break;
        case ObjectTypes.Label:
            label = args.gameObject.GetComponentInChildren<UILabel>();
            break;
        case ObjectTypes.Submit:
            submit = args.gameObject;
            LPDNGUI.AddEventTrigger(submit, this, "Event_Select_Submit", "onClick");
            break;
        case ObjectTypes.Webview:
            if(I_A.Length <= 1)
                break;
            if(I_A[1] == "agreement") {
                _AgreeWebView = args.gameObject;
                _AgreeWebView.name = I_A[1];
                LPDNGUI.AddEventTrigger(_AgreeWebView, this, "Event_Select_Agreement", "onClick");
            }
            else {
                _PolicyWebView = args.gameObject;
                _PolicyWebView.name = I_A[1];
                LPDNGUI.AddEventTrigger(_PolicyWebView, this, "Event_Select_Webview", "onClick");
            }
            break;
        case ObjectTypes.Agree:
            _AgreeCheck = args.gameObject.GetComponentInChildren<UIToggle>();
            break;
        case ObjectTypes.Policy:
            _PolicyCheck = args.gameObject.GetComponentInChildren<UIToggle>();
            break;
        }

        // Every Attach checks this condition, so the window deactivates after whichever piece
        // arrives last.
        if(label && panel && submit && _AgreeWebView && _PolicyWebView && _AgreeCheck && _PolicyCheck)
            instance.gameObject.SetActive(false);
    }

    private void Event_Select_Submit() {

        // Both boxes must be ticked. Otherwise the click does nothing.
        if(_AgreeCheck.value && _PolicyCheck.value){
            callback();
        }

    }

    private void Event_Select_Webview() {
        // Opens the privacy URL held in the Messages table for the BackGroundFrame location.
        string Privacy_url = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_Lobby_OtherInquiry.GetUrl_Privacy");
        UnityEngine.Application.OpenURL(Privacy_url);
    }

    private void Event_Select_Agreement() {
        BannerList banner = new BannerList {
            SubCategory = "agreement",
        };

        // Shows the agreement page by handing BackGroundFrame a web-page banner state instead of
        // opening an external browser.
        BackGroundFrame.additive_state = new LLState_WebPageBanner(banner, false);
    }

    static string message() {
        return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "AgreementController.message");
    }

    /// <summary>
    /// The callback becomes act followed by setActive(false), so a valid submit runs act and then
    /// closes the window. When act is null, the += leaves only the closing call. Closing still
    /// activates the object first so the OUT animation can play, and it deactivates the object when
    /// that animation reports back.
    /// </summary>
    public static void setActive(bool bl, string[] message = null, System.Action act = null) {
        if(instance == null)return;
        instance.callback = act;
        instance.callback += () => {
            setActive(false);
        };
        instance.gameObject.SetActive(true);
        if(bl) {
            instance.SetTrigger(BRINENEX_Animator_Controll.types.IN);
        }
        else {
            instance.setBool(BRINENEX_Animator_Controll.types.OUT, () => {
                instance.gameObject.SetActive(false);
            });
        }
    }

    public static void DelaySetActive(bool bl, float waitTime, string[] message = null, System.Action act = null) {
        // The coroutine runs on the BackGroundFrame instance and not on this object, which may be
        // inactive while it waits.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(DelaySetActiveCoroutine(bl, waitTime, message, act));
    }

    public static IEnumerator DelaySetActiveCoroutine(bool bl, float waitTime, string[] message = null, System.Action act = null) {
        yield return new WaitForSeconds(waitTime);
        setActive(bl, message, act);
    }

    /// <summary>
    /// Trigger name played by the TestPlay context-menu entry.
    /// </summary>
    public string testName = "IN";
    [ContextMenu("TestPlay")]
    public void TestPlay() {
        SetTrigger(testName);
    }
}
