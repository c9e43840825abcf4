using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LPDNGUI : ILoadPrefabsDecorator {
    private static readonly float stack_actions_interval = 0.01f;

    /// <summary>
    /// Ready must run before Execute, because every Attach_ step reads element, and
    /// Attach_UIButtonMessage falls back to parent_transform when element.APEvent is null. It
    /// returns this so that Execute can be chained onto it.
    /// </summary>
    public override ILoadPrefabsDecorator Ready(Transform _parent_transform
                                                , UriElement _element) {
        parent_transform = _parent_transform;
        element = _element;

        preAction ();

        return this;
    }

    /// <summary>
    /// Stores the prefab, then runs the Attach_ steps in a fixed order, then postAction. The order
    /// matters: Attach_UIButton can remove BoxColliders and Attach_UICollider can add one, and
    /// Attach_UIPlaySound runs last and checks for a BoxCollider on this object.
    /// </summary>
    public override ILoadPrefabsDecorator Execute(GameObject _newpref) {
        newpref = _newpref;

        // Components is filled from the prefab only while it is empty, so later Execute calls on
        // the same decorator skip this step.
        if (Components.Count == 0) {
            InitComponents (newpref);
        }

        Attach_UIPanel ();
        Attach_UIButton ();
        Attach_UIButtonMessage ();
        Attach_UILabel ();
        Attach_UIAnchor ();
        Attach_UISprite ();
        Attach_UIGrid ();
        Attach_UILocalize ();
        Attach_UICollider ();
        Attach_UIPlaySound ();

        postAction ();

        return this;
    }

    private void preAction() { }

    private void postAction() {
        // A null setting falls back to the loader default. Otherwise bool.Parse accepts only
        // "true" or "false", in any letter case, and throws FormatException on any other text.
        bool widgetsAreStatic = element.UIPanel_widgetsAreStatic == null
                                ? LoaderSetting.instance.NGUI_Default_WidgetAreStatic
                                : bool.Parse (element.UIPanel_widgetsAreStatic);
        // Only a true setting registers panels, and it registers every UIPanel under this object,
        // inactive ones included. UIPanelStatic then writes the flag only to registered panels. So
        // a false setting changes only panels that an earlier true call registered, and leaves all
        // other panels at their current value.
        if (widgetsAreStatic) {
            UIPanel[] panels = GetComponentsInChildren<UIPanel> (true);
            foreach (UIPanel p in panels) {
                widgetsAreStaticList.Add (p.GetHashCode ());
            }
        }
        UIPanelStatic (newpref, widgetsAreStatic);
    }

    #region NGUI Utility
    /// <summary>
    /// Shared by every decorator. It holds UIPanel hash codes, which for Unity objects are their
    /// instance IDs. This class only ever adds to it.
    /// </summary>
    static List<int> widgetsAreStaticList = new List<int> ();
    /// <summary>
    /// A null target does nothing. Panels whose hash is not in widgetsAreStaticList keep their
    /// flag.
    /// </summary>
    public static void UIPanelStatic(GameObject target, bool flag) {
        if (target != null) {
            UIPanel[] panels = target.GetComponentsInChildren<UIPanel> (true);
            foreach (UIPanel p in panels) {
                if (widgetsAreStaticList.Contains (p.GetHashCode ())) {
                    p.widgetsAreStatic = flag;
                }
            }
        }
    }
    /// <summary>
    /// This is a coroutine, so it must be started with StartCoroutine. For example, with interval
    /// 0.1 the static panels are cleared at once, repositionAction runs after about 0.1 s, and the
    /// same panels are set static again after about 0.2 s.
    /// </summary>
    public static IEnumerator UIPanelStaticRefresh(GameObject target, System.Action repositionAction, float interval) {
        Dictionary<int, bool> changeList = new Dictionary<int, bool> ();
        if (target != null) {// 一旦非staticにして反映させる。
            UIPanel[] panels = target.GetComponentsInChildren<UIPanel> (true);
            foreach (UIPanel p in panels) {
                if (p.widgetsAreStatic) {
                    p.widgetsAreStatic = false;
                    // Only panels that were static are recorded, so panels that were already
                    // non-static stay that way afterwards. Instance-ID keys cannot collide, so Add
                    // cannot throw here.
                    changeList.Add (p.GetHashCode (), true);
                }
            }
        }
        yield return new WaitForSeconds (interval);// 非staticにするまで間を開ける。

        repositionAction ();// reposition呼び出し

        yield return new WaitForSeconds (interval);

        // If target was destroyed during the waits, no panel is set back to static, but
        // repositionAction has still run.
        if (target != null) {// staticにして元に戻す。
            UIPanel[] panels = target.GetComponentsInChildren<UIPanel> (true);
            foreach (UIPanel p in panels) {
                if (changeList.ContainsKey (p.GetHashCode ())) {
                    p.widgetsAreStatic = true;
                }
            }
        }
    }
    /// <summary>
    /// Runs repositionAction at once and leaves the static flag of every panel as it is.
    /// </summary>
    public static void refreshUIPanelStatic(GameObject target, System.Action repositionAction) {
        repositionAction ();
    }
    /// <summary>
    /// Each action runs, then a wait follows, including after the last action. For example, three
    /// actions with interval 0.01 start at 0, 0.01 and 0.02 s, and the coroutine ends at about 0.03
    /// s.
    /// </summary>
    public static IEnumerator stackActions(List<System.Action> actions, float interval) {
        foreach (System.Action a in actions) {
            a ();
            yield return new WaitForSeconds (interval);
        }
    }
    /// <summary>
    /// Reuses the UIEventTrigger already on btn_gobj or adds one. It registers through order.Add,
    /// while SetEventTrigger uses order.Set, and only this variant logs the trigger.
    /// </summary>
    public static UIEventTrigger AddEventTrigger(GameObject btn_gobj, MonoBehaviour target, string methodName, string trigger = "onClick") {
        UIEventTrigger et = btn_gobj.GetComponent<UIEventTrigger> ();
        if (et == null) {
            et = btn_gobj.AddComponent<UIEventTrigger> ();
        }
        NGUIEventOrder order = new NGUIEventOrder (et, btn_gobj, trigger, target, methodName);
        List<EventDelegate> _event = order.Add ();

        Logger.SetLogEventTrigger (et, btn_gobj.name);

        return et;
    }
    public static UIEventTrigger SetEventTrigger(GameObject btn_gobj, MonoBehaviour target, string methodName, string trigger = "onClick") {
        UIEventTrigger et = btn_gobj.GetComponent<UIEventTrigger> ();
        if (et == null) {
            et = btn_gobj.AddComponent<UIEventTrigger> ();
        }
        NGUIEventOrder order = new NGUIEventOrder (et, btn_gobj, trigger, target, methodName);
        List<EventDelegate> _event = order.Set ();

        return et;
    }
    /// <summary>
    /// Uses the first UIToggle found in btn_gobj or its active children, and does nothing if there
    /// is none. Each call appends another delegate to onChange, so calling it twice makes the
    /// method run twice per change.
    /// </summary>
    public static void AddToggleEvent(GameObject btn_gobj, MonoBehaviour target, string methodName) {
        UIToggle t = btn_gobj.GetComponentInChildren<UIToggle> ();
        if (t != null) {
            t.onChange.Add (new EventDelegate () {
                target = target,
                methodName = methodName
            });
        }
    }
    #endregion

    #region Attach_UIButton
    void Attach_UIButton() {// src
        // Applies the state to every UIButton, inactive ones included. It also sets the tween
        // target's widget colour directly, so the shown colour matches the state at once.
        // SetEnableUIButton repeats the same logic for a single button.
        if (element.UIButton_isEnabled != null) {
            bool isEnabled = bool.Parse (element.UIButton_isEnabled);
            foreach (UIButton btn in GetComponentsInChildren<UIButton> (true)) {
                btn.isEnabled = isEnabled;
                GameObject tweenTarget = btn.tweenTarget;
                if (tweenTarget) {
                    UIWidget wgt = tweenTarget.GetComponent<UIWidget> ();
                    if (wgt) {
                        wgt.color = !isEnabled ? btn.disabledColor : btn.defaultColor;
                    }
                }
            }
        }

        if (element.UIImageButton_isEnabled != null) {
            UIImageButton imageBtn = GetComponentInChildren<UIImageButton> ();
            if (imageBtn == null) {
                imageBtn = AddComponent<UIImageButton> ();
            }
            imageBtn.isEnabled = bool.Parse (element.UIImageButton_isEnabled);
        }

        // Only a false value does anything. It removes every child BoxCollider so nothing can be
        // touched, overwrites every sprite colour with a fixed grey (alpha 1), and empties the
        // toggled-object lists. A true value restores none of this.
        if (element.UIToggole_isEnabled != null) {
            UIToggledObjects toggleObjs = GetComponentInChildren<UIToggledObjects> ();
            bool isEnabled = bool.Parse (element.UIToggole_isEnabled);

            if (!isEnabled) {// 使えない
                // 触れないように
                foreach (BoxCollider bcol in GetComponentsInChildren<BoxCollider> (true)) {
                    // The arrays are built before the loop runs, so entries are checked for null
                    // before use.
                    if (bcol == null) {
                        continue;
                    }
                    bcol.RemoveSelfImmediate ();
                }

                // 手動でグレー的なやつ
                foreach (UISprite sp in GetComponentsInChildren<UISprite> (true)) {
                    if (sp == null) {
                        continue;
                    }
                    sp.color = new Color (0.3f, 0.3f, 0.3f);
                }
            }

            if (toggleObjs != null && !isEnabled) {// トグルオブジェクトが飼っているすべて
                toggleObjs.activate.Clear ();
                toggleObjs.deactivate.Clear ();
            }
        }
    }
    #endregion
    #region Attach_UIButtonMessage
    void Attach_UIButtonMessage() {// src
        // Runs when any of these seven settings is present. The same APEvent component then serves
        // as the target for the click, input, popup and toggle hooks below.
        if (element.UIButtonMessage != null
        || element.APEvent != null
        || element.UIInput_methodName != null
        || element.UIPopupList_methodName != null
        || element.UIButton_ToggleChange != null
        || element.UIButtonMessage_OpenURL != null
        || element.Webview != null
        ) {
            // The default type name is written back into element, so the element keeps this
            // APEvent value after this call.
            if (element.APEvent == null) {
                element.APEvent = LoadUri.getTypeAPEvent (parent_transform).ToString ();
            }

            // Looks the component up by type name and adds it only if it is missing.
            MonoBehaviour apeventClassType = GetComponent (element.APEvent) as MonoBehaviour;
            if (apeventClassType == null) {
                apeventClassType = AddComponent (element.APEvent) as MonoBehaviour;
            }

            if (element.UIButtonMessage != null
            || element.UIButtonMessage_OpenURL != null
            || element.Webview != null
            ) {
                // The trigger name defaults to "OnClick" when UIButtonMessage_Trigger is null.
                Func<string, string> methodname = (name => name == null ? "OnClick" : name);
                // Starts from UIButtonMessage. OpenURL takes priority over Webview, and either one
                // adds a new Holder storing the value and replaces the method name. For example,
                // with UIButtonMessage "Foo" and OpenURL set, the method becomes
                // methodname_OpenURL and "Foo" is not used.
                Func<UriElement, string> _methodname = (el => {
                    string mtd = el.UIButtonMessage;

                    if (element.UIButtonMessage_OpenURL != null) {
                        Holder holder = AddComponent<Holder> ();
                        holder.entries = new Dictionary<Holder.Keys, object> () { { Holder.Keys.OpenURL, element.UIButtonMessage_OpenURL } };
                        mtd = AttachPrefabEvent_Base.methodname_OpenURL;
                    } else if (element.Webview != null) {
                        Holder holder = AddComponent<Holder> ();
                        holder.entries = new Dictionary<Holder.Keys, object> () { { Holder.Keys.Webview, element.Webview } };
                        mtd = AttachPrefabEvent_Base.methodname_Webview;
                    }

                    return mtd;
                });

                UIEventTrigger et = GetComponent<UIEventTrigger> ();
                if (et == null) {
                    et = AddComponent<UIEventTrigger> ();
                }
                NGUIEventOrder order = new NGUIEventOrder (et, newpref, methodname (element.UIButtonMessage_Trigger), apeventClassType, _methodname (element));
                List<EventDelegate> _event = order.Set ();

                Logger.SetLogEventTrigger (et, newpref.name);
            }
            if (element.UIInput_methodName != null) {// NGUI UIInput
                // UIInput and UIPopupList are added when missing, but the toggle hook below is
                // attached only if a UIToggle already exists.
                UIInput input = GetComponentInChildren<UIInput> ();
                if (input == null) {
                    input = AddComponent<UIInput> ();
                }

                input.onSubmit.Add (new EventDelegate () {
                    target = apeventClassType,
                    methodName = element.UIInput_methodName
                });
            }
            if (element.UIPopupList_methodName != null) {// NGUI UIPopupList
                UIPopupList popup = GetComponentInChildren<UIPopupList> ();
                if (popup == null) {
                    popup = AddComponent<UIPopupList> ();
                }

                popup.onChange.Add (new EventDelegate () {
                    target = apeventClassType,
                    methodName = element.UIPopupList_methodName
                });
            }
            if (element.UIButton_ToggleChange != null) {// NGUI UIToggle
                UIToggle toggle = GetComponentInChildren<UIToggle> ();
                if (toggle != null) {
                    toggle.onChange.Add (new EventDelegate () {
                        target = apeventClassType,
                        methodName = element.UIButton_ToggleChange
                    });
                }
            }
        }
    }

    /// <summary>
    /// Returns silently for a null button. Otherwise it does the same enable and colour update as
    /// Attach_UIButton.
    /// </summary>
    public static void SetEnableUIButton(UIButton uiButton, bool isEnabled) {
        if (uiButton == null) {
            return;
        }

        uiButton.isEnabled = isEnabled;
        GameObject tweenTarget = uiButton.tweenTarget;
        if (tweenTarget) {
            UIWidget wgt = tweenTarget.GetComponent<UIWidget> ();
            if (wgt) {
                wgt.color = !isEnabled ? uiButton.disabledColor : uiButton.defaultColor;
            }
        }
    }
    #endregion
    #region Attach_UILabel
    void Attach_UILabel() {// src
        if (element.UILabel != null
        || element.UILabel_fontSize != null) {
            // Uses the first label on this object or its active children, and adds one only when
            // none is found. int.Parse throws if the font size is not an integer.
            UILabel label = GetComponentInChildren<UILabel> ();
            if (label == null) {
                label = AddComponent<UILabel> ();
            }

            if (element.UILabel != null) label.text = element.UILabel;
            if (element.UILabel_fontSize != null) {
                label.fontSize = int.Parse (element.UILabel_fontSize);
            }
        }
    }
    #endregion
    #region Attach_UIAnchor
    void Attach_UIAnchor() {// src
        // UIAnchor_PanelContainer is not part of this condition, so on its own it does not
        // configure an anchor.
        if (element.UIAnchor != null || element.UIAnchor_relativeOffset != Vector3.zero || element.UIAnchorOffset != Vector3.zero || element.UIAnchor_RunOnlyOnce != null || element.UIAnchor_uiCamera != null) {
            // Searches this object only, not its children. The first call adds the anchor, and
            // later calls return that same component.
            Func<UIAnchor> getComponent = (
                () => {
                    UIAnchor uIAnchor = GetComponent<UIAnchor> ();
                    if (uIAnchor == null) {
                        uIAnchor = AddComponent<UIAnchor> ();
                    }
                    return uIAnchor;
                }
            );
            Func<string, UIAnchor.Side> getStringToEnum = (name => {
                return MyRefretion.parseEnum<UIAnchor.Side> (name ?? UIAnchor.Side.Center.ToString ());
            });

            // The side defaults to Center when UIAnchor is null.
            getComponent ().side = getStringToEnum (element.UIAnchor);

            // Vector3.zero means "not set", so an offset of exactly zero leaves the anchor's
            // current offset in place.
            if (element.UIAnchor_relativeOffset != Vector3.zero) {
                getComponent ().relativeOffset = element.UIAnchor_relativeOffset;
            }
            if (element.UIAnchorOffset != Vector3.zero) {
                getComponent ().pixelOffset = element.UIAnchorOffset;
            }
            if (element.UIAnchor_RunOnlyOnce != null) {
                // Setting RunOnlyOnce also re-enables the anchor.
                getComponent ().runOnlyOnce = bool.Parse (element.UIAnchor_RunOnlyOnce);
                getComponent ().enabled = true;
            }
            if (element.UIAnchor_PanelContainer != null) {// コンテナをパネルに指定
                UIPanel containerPanel = NGUITools.FindInParents<UIPanel> (newpref);
                getComponent ().container = containerPanel != null ? containerPanel.gameObject : null;
            }

            if (element.UIAnchor_uiCamera != null) {
                // GameObject.Find matches by name. If no object is found, uiCamera keeps its
                // previous value.
                GameObject uiCameraGObj = GameObject.Find (element.UIAnchor_uiCamera);
                if (uiCameraGObj != null) {
                    getComponent ().uiCamera = uiCameraGObj.GetComponentInChildren<Camera> ();
                }
            } else {
                getComponent ().uiCamera = _parentCamera (mTransform);
            }
        }

        // Runs even when element has no anchor settings. Any anchor on this object with neither a
        // camera nor a container gets the camera that renders newpref's layer.
        UIAnchor a = GetComponent<UIAnchor> ();
        if (a != null && a.uiCamera == null && a.container == null) {// 現時点で初期化されていないかつコンテナが指定されていない時
            a.uiCamera = NGUITools.FindCameraForLayer (newpref.layer);
        }
    }
    #endregion
    #region Attach_UISprite
    void Attach_UISprite() {// src
        Func<UIPanel> panel = (() => {
            return GetComponentInChildren<UIPanel> ();
        });

        // When a UIPanel exists on this object or its active children, depth and alpha go to that
        // panel alone. In that case the widgets are left alone, and Color, Pivot and Dimentions
        // are ignored.
        if (panel () != null) {
            if (element.UIWidget_Depth != null) {
                // Depth is added, not set. A panel at depth 2 with "3" ends at 5, and running the
                // step again would make it 8.
                panel ().depth += int.Parse (element.UIWidget_Depth);
            }
            if (element.UIWidget_Alpha != null) {
                panel ().alpha = float.Parse (element.UIWidget_Alpha);
            }
        } else {
            Func<UIWidget[]> widgets = (() => {
                return GetComponentsInChildren<UIWidget> (true);
            });

            foreach (UIWidget wgt in widgets()) {
                if (element.UISprite_Color != null) {
                    wgt.color = ILoadJsonsUserConverter.ParseColor (element.UISprite_Color);
                }

                if (element.UIWidget_Depth != null) {
                    wgt.depth += int.Parse (element.UIWidget_Depth);
                }

                if (element.UIWidget_Alpha != null) {
                    wgt.alpha = float.Parse (element.UIWidget_Alpha);
                }

                if (element.UIWidget_Pivot != null) {
                    wgt.pivot = MyRefretion.parseEnum<UIWidget.Pivot> (element.UIWidget_Pivot);
                }
                // Only x and y are used, and both are truncated. For example, (120.7, 40, 0) gives
                // a width of 120 and a height of 40.
                if (element.UIWidget_Dimentions != null) {
                    Vector3 dimentions = ILoadJsonsUserConverter.ParseVector3 (element.UIWidget_Dimentions);
                    wgt.width = (int)dimentions.x;
                    wgt.height = (int)dimentions.y;
                }
            }
        }
    }
    #endregion
    #region Attach_UIGrid
    void Attach_UIGrid() {// src
        // getComponent runs only inside the checks below, so no UIGrid is added unless a grid
        // setting is present.
        Func<UIGrid> getComponent = (
            () => {
                UIGrid g = GetComponentInChildren<UIGrid> ();
                if (g == null) {
                    g = AddComponent<UIGrid> ();
                }
                return g;
            }
        );
        Func<string, UIGrid.Arrangement> getStringToEnum = (name => {
            return MyRefretion.parseEnum<UIGrid.Arrangement> (name);
        });

        if (element.UIGrid_Arrangement != null) {
            getComponent ().arrangement = getStringToEnum (element.UIGrid_Arrangement);
        }
        // The cell vector packs three values. For example, (100, 50, 3) gives 100 × 50 cells and 3
        // per line, with z truncated to an int.
        if (element.UIGrid_Cell != null) {
            Vector3 _size = MyRefretion.convertVector3 (element.UIGrid_Cell);
            getComponent ().cellWidth = _size.x;
            getComponent ().cellHeight = _size.y;
            getComponent ().maxPerLine = (int)_size.z;
        }
    }
    #endregion
    #region Attach_UILocalize
    void Attach_UILocalize() {// src
        if (element.UILocalize != null) {
            // The lookup includes this object and its active children. A UILocalize is added only
            // when none is found.
            UILocalize local = GetComponentInChildren<UILocalize> ();
            if (local == null) {
                local = AddComponent<UILocalize> ();
            }

            local.key = element.UILocalize;
        }
    }
    #endregion
    #region Attach_UICollider
    void Attach_UICollider() {// src
        if (element.UIBoxCollider != null) {
            // Resizes the first BoxCollider on this object or its active children, and adds one
            // here only if none is found.
            BoxCollider box = GetComponentInChildren<BoxCollider> ();
            if (box == null) {
                box = AddComponent<BoxCollider> ();
            }

            box.size = MyRefretion.convertVector3 (element.UIBoxCollider);
        }
    }
    #endregion
    #region Attach_UIPlaySound
    void Attach_UIPlaySound() {// src
        // Sound is attached only when an AudioManager2 instance exists and the element does not
        // opt out.
        if (SystemBase<AudioManager2>.Instance == null) {
            return;
        }
        if (element.UIPlaySound_NotAttach) {
            return;
        }

        bool isAttach = false;
        // isAttach looks only at this object, not its children. It needs a BoxCollider together
        // with one of the four listed components.
        if (GetComponent<BoxCollider> () != null) {
            if (GetComponent<UIButton> () != null
            || GetComponent<UIButtonScale> () != null
            || GetComponent<UIToggle> () != null
            || GetComponent<UIPanel> () != null
            ) {
                isAttach = true;
            }
        }

        // An explicit clip is attached whether or not isAttach is set. It loads from the given
        // bundle, or from the default SE bundle when that setting is null or empty.
        if (element.UIPlaySound != null) {
            UIPlaySound playSound = GetComponent<UIPlaySound> ();
            if (playSound == null) {
                playSound = AddComponent<UIPlaySound> ();
            }

            string asset_bundle = string.IsNullOrEmpty (element.UIPlaySound_assetbundle) ? LoaderSetting.sound_asset_se : element.UIPlaySound_assetbundle;

            playSound.audioClip = new FactoryAssetFromAssetBundle<AudioClip> ().load (asset_bundle, element.UIPlaySound);
            SystemBase<AudioManager2>.Instance.AddAudio (AudioManager2.eKind.SE, playSound);
        } else {
            if (isAttach) {
                string asset_bundle = LoaderSetting.sound_asset_preload;

                // The default clip is attached only when isAttach is set and the preload bundle
                // has a table entry.
                if (AssetBundleDLFromXML.instance.table (asset_bundle) != null) {
                    UIPlaySound playSound = GetComponent<UIPlaySound> ();
                    if (playSound == null) {
                        playSound = AddComponent<UIPlaySound> ();
                    }

                    playSound.audioClip = new FactoryAssetFromAssetBundle<AudioClip> ().load (asset_bundle, LoaderSetting.sound_asset_se_defaultclip);
                    SystemBase<AudioManager2>.Instance.AddAudio (AudioManager2.eKind.SE, playSound);
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Returns the first Camera found from t upward. When none is found, it retries from t's parent
    /// until the root is passed, and then returns null.
    /// </summary>
    private Camera _parentCamera(Transform t) {
        Camera parent = t.GetComponentInParent<Camera> ();
        if (parent == null && t.parent != null) {
            return _parentCamera (t.parent);
        }
        return parent;
    }

    void Attach_UIPanel() {
        // A fader is added only when a fade time above zero or a start time is given, this object
        // has no Animator, and a UIPanel and a location are both found on it. A start time with
        // FadeTime 0 still adds a fader, with time 0.
        if (element.UIPanel_FadeTime > 0f
            || !string.IsNullOrEmpty (element.UIPanel_FadeStartTime)) {
            if (GetComponent<Animator>()) {
                return;
            }
            UIPanel panel = GetComponent<UIPanel> ();
            if (panel) {
                ILocationEntity location = LoadUri.getLocation (newpref);
                if (location) {
                    // AddComponent on an active object runs the fader's OnEnable immediately. At
                    // that point panel is still null, so that OnEnable only turns the mask on, and
                    // the fields are filled in afterwards.
                    Attach_UIPanel_Fader fader = this.AddComponent<Attach_UIPanel_Fader> ();

                    fader.location = location;
                    fader.panel = panel;
                    fader.time = element.UIPanel_FadeTime;
                    // An empty start time reuses the fade time. For example, FadeTime 0.5 gives
                    // starttime 0.5.
                    fader.starttime = string.IsNullOrEmpty (element.UIPanel_FadeStartTime) ? element.UIPanel_FadeTime : float.Parse (element.UIPanel_FadeStartTime);
                    fader.isStop = element.UIPanel_FadeStop;

                    // Init reads isStop, panel, location and time, so it must run after they are
                    // assigned.
                    fader.Init ();
                }
            }
        }
    }
}
/// <summary>
/// Fades a UIPanel's alpha in and out with NGUI tweens. It keeps a screen mask active during the
/// fade and uses Timer components to delay the tween starts and callbacks.
/// </summary>
public class Attach_UIPanel_Fader: MonoBehaviour {
    public ILocationEntity location;
    public UIPanel panel;
    public float time;
    public float starttime;
    /// <summary>
    /// Delay in seconds before Close starts fading out.
    /// </summary>
    public float closetime;
    public bool isStop = true;
    /// <summary>
    /// Set while a fade-in started by OnEnable is running, so a repeated OnEnable is ignored for
    /// time * 2 seconds.
    /// </summary>
    public bool onBrock;
    /// <summary>
    /// Invoked time seconds after a fade-in tween is scheduled to start.
    /// </summary>
    public System.Action onEnable = () => { };
    public System.Action onDisable = () => { };
    /// <summary>
    /// Set whenever a fade is scheduled. This class does not read it.
    /// </summary>
    public bool inited;
    private Timer currenttimer;
    private Timer onBrocktimer;
    private Timer screenmasktimer;
    private Timer callbacktimer;

    /// <summary>
    /// Cancels pending fades by destroying the current and block timers and one UITweener on this
    /// object. callbacktimer and screenmasktimer are left alone, so an onEnable callback that is
    /// already scheduled still fires.
    /// </summary>
    void ResetTimer() {
        if (currenttimer) {
            Destroy (currenttimer);
        }
        currenttimer = null;

        if (onBrocktimer) {
            Destroy (onBrocktimer);
        }
        onBrocktimer = null;

        Destroy (GetComponent<UITweener> ());
    }

    public void Init() {
        // With isStop the panel stays hidden and no fade is scheduled here. A later OnEnable or
        // Close drives it.
        if (isStop) {
            ScreenMask (false);
            panel.alpha = 0f;
        } else {
            // ScreenMask(true) itself calls ResetTimer, so it must come before currenttimer is
            // created, or the new timer would be destroyed.
            ScreenMask (true);
            panel.alpha = 0f;

            ResetTimer ();
            currenttimer = gameObject.AddComponent<Timer> ();
            // The Timer is given a check on location.isProgressFinish at a 0.01 s interval before
            // it tweens the panel to alpha 1 over time seconds.
            currenttimer.setTaskName ("Init@BeginTween").WaitForCallback (() => {
                return !location.isProgressFinish;
            }, 0.01f, () => {
                inited = true;

                NGUIUtil_TweenController.BeginTween (panel.gameObject, time, 1f);
                callbacktimer = gameObject.AddComponent<Timer> ();
                callbacktimer.setTaskName ("Init@callback timer").WaitForCallback (time, onEnable);
            });
        }
    }

    private void OnEnable() {
        if (onBrock) {
            return;
        }

        ScreenMask (true);
        // this and panel use Unity's destroyed-object check. A panel that is already fully visible
        // gets only the mask, which closes after time seconds.
        if (this
            && panel
            && panel.alpha != 1f
        ) {
            inited = true;

            panel.alpha = 0f;
            ResetTimer ();
            currenttimer = gameObject.AddComponent<Timer> ();
            // With time 0.5 and starttime 0.5, the tween starts at 0.5 s, onEnable fires at 1.0 s,
            // and the block lifts at 1.0 s.
            currenttimer.setTaskName ("OnEnable@BeginTween").WaitForCallback (starttime, () => {
                // Either object can be destroyed while the timer waits, so the checks are repeated
                // before tweening.
                if (this
                    && panel
                    && panel.alpha != 1f
                    && panel != null
                    && panel.gameObject != null
                ) {
                    NGUIUtil_TweenController.BeginTween (panel.gameObject, time, 1f);
                }
                callbacktimer = gameObject.AddComponent<Timer> ();
                callbacktimer.setTaskName ("OnEnable@callback timer").WaitForCallback (time, onEnable);
            });

            onBrocktimer = gameObject.AddComponent<Timer> ();
            onBrocktimer.setTaskName ("OnEnable@２重起動防止").WaitForCallback (time * 2, () => {
                onBrock = false;
            });
            onBrock = true;
        }
    }

    void OnDisable() {
        if (panel) {
            panel.alpha = 0f;
        }
        ScreenMask (false);

        // Clearing the block lets the next enable fade in again right away.
        onBrock = false;

        onDisable ();
    }

    void OnDestroy() {
        ScreenMask (false);
    }

    /// <summary>
    /// Replaces any earlier mask timer, so the mask closes time seconds after the most recent
    /// ScreenMask(true). It also cancels pending fades through ResetTimer.
    /// </summary>
    private void ScreenMaskCloseTimer() {
        ResetTimer ();
        if (screenmasktimer) {
            Destroy (screenmasktimer);
        }
        screenmasktimer = gameObject.AddComponent<Timer> ();
        screenmasktimer.setTaskName ("ScreenMaskCloseTimer").WaitForCallback (time, () => {
            ScreenMask (false);
        });
    }

    void ScreenMask(bool flag) {
        // The key combines the object name and instance ID, so this fader's on and off requests
        // carry the same key.
        ScreenMaskController.setActive (flag
            , "Attach_UIPanel_Fader@" + this.name + "." + this.GetInstanceID ());

        if (flag) {
            ScreenMaskCloseTimer ();
        }
    }

    /// <summary>
    /// After closetime seconds, tweens the alpha to 0 over time seconds. It leaves the mask and the
    /// object's active state unchanged.
    /// </summary>
    public void Close() {
        if (this &&
            panel) {
            inited = true;

            ResetTimer ();
            currenttimer = gameObject.AddComponent<Timer> ();
            currenttimer.setTaskName ("Close@BeginTween").WaitForCallback (closetime, () => {
                if (this
                        && panel
                        && panel.gameObject != null
                    ) {
                    NGUIUtil_TweenController.BeginTween (panel.gameObject, time, 0f);
                }
            });
        }
    }
}
