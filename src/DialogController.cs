/*
 * Runs a generic modal dialog through one shared static instance. Static Show and setActive
 * overloads turn message arrays and per-button actions into a selector-to-Customize map. They then
 * hand long or many-line bodies to LargeDialogController, or queue a DialogRequestManager request
 * whose coroutine setActiveRequest waits for initialization, shows the dialog through
 * ExecuteDialog and waits until requestFlag drops. Button presses come back through
 * _Execute_Dialog_Action_Of_Selector, which runs the stored callback and, for every button but
 * help, clears callbacks and reports the selection. Telegram handlers Init, Init_Animator and
 * Attach_DialogInstance register the buttons and the instance beforehand.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//汎用ダイアログ

public class DialogController:BRINENEX_Animator_Controll {
	public UIPanel panel;

	static DialogController __instance;
	public static DialogController instance {
		get { return __instance; }
		set { __instance = value;}
	}
	/// <summary>
	/// True when either this dialog or the large dialog has its game object active;
	/// IsActiveMyDialog checks only this one.
	/// </summary>
	public static bool IsActiveDialog
	{
		get{
			return (instance != null && instance.gameObject.activeSelf)
					|| (LargeDialogController.instance != null && LargeDialogController.instance.gameObject.activeSelf);
		}
	}

	public static bool IsActiveMyDialog {
		get {
			return (instance != null && instance.gameObject.activeSelf);
		}
	}
	[UnityEngine.ContextMenu("debug. IsActiveDialog")]
	void _IsActiveDialog () {
		Debug.Log (IsActiveDialog);
	}

	UILabel _label;
	public UILabel label {
		get {
			// Looked up by child name on first use and cached; while instance is unset it stays
			// null and the lookup is retried on the next read.
			if (_label == null) {
				if (instance != null) {
					_label = LoadUri.getChild<UILabel> (gameObject, Areaname.dialog_message_text.ToString (), true);
				}
			}
			return _label;
		}
	}

	UILabel _head_label;
	public UILabel head_label {
		get {
			if (_head_label == null) {
				if (instance != null) {
					_head_label = LoadUri.getChild<UILabel> (gameObject, Areaname.dialog_message_title.ToString (), true);
				}
			}
			return _head_label;
		}
	}


	//*********************** Animeイベント

	[UnityEngine.ContextMenu("2.IN")]
	void playIN(){
		setBool(types.IN);
	}

	[UnityEngine.ContextMenu("3.OUT")]
	void playOUT(){
		setBool(types.OUT);
	}

	#region "Init and LateUpdate"
	public enum ActiveStatus {
		Enable,
		Disable
	};

	/// <summary>
	/// Every alias shares one of five values, so Enum.Parse of a button name lands on yes, no,
	/// submit, close or help, while Enum.GetNames still returns each alias separately.
	/// </summary>
	public enum selector {
		yes,
		no,
		submit,
		close,
		help,
		// Other names the dialogs are built with, each mapped to one of the buttons above.
		Yes = yes, OK = yes, NOMAL = yes, FIRST = yes, first = yes, LEFT = yes, left = yes, LHS = yes, SELECTOR_1 = yes, SELECT0 = yes,
		CUSTOMBUTTON_0 = yes, _0 = yes, t2l = yes, SELECTOR_LEFTBUTTON = yes, right_button = yes, bottom = yes, close_button = yes, err_ok = yes,
		No = no, CANCEL = no, SECOND = no, second = no, RIGHT = no, right = no, RHS = no, SELECTOR_0 = no, SELECT1 = no,
		CUSTOMBUTTON_1 = no, _1 = no, t2r = no, SELECTOR_RIGHTBUTTON = no, left_button = no, top = no, focus_button = no,
		ok = submit, positive = submit, center = submit, CENTER = submit, middle = submit, middle_left = submit, DONE = submit,
		DETERMINATION = submit, THIRD = submit, third = submit, SELECTOR_2 = submit, SELECT2 = submit, CUSTOMBUTTON_2 = submit, _2 = submit,
		t2o = submit, SELECTOR_CENTERBUTTON = submit, s2 = submit, rigth = submit, sure = submit, accept = submit, positiveButton = submit,
		Select_LeftButton = submit, cancel = submit
	};

	/// <summary>
	/// Filled by Init from button object names; ExecuteDialog indexes it with every selector value,
	/// help included.
	/// </summary>
	[UnityEngine.SerializeField]
	System.Collections.Generic.Dictionary<selector, UnityEngine.GameObject> buttons
		= new System.Collections.Generic.Dictionary<selector, UnityEngine.GameObject>();

	public System.Collections.Generic.Dictionary<selector, Action> callbacks 
		= new System.Collections.Generic.Dictionary<selector, Action>();

	[UnityEngine.SerializeField]
	string webview_help;
	public enum Areaname {
		dialog_message_title,
		dialog_message_text,
	}

	[UnityEngine.SerializeField]
	UnityEngine.GameObject dialoginstance;



	/// <summary>
	/// Set once checkFinishInit has closed the dialog after startup; setActiveRequest holds every
	/// queued dialog until then.
	/// </summary>
	[UnityEngine.SerializeField]
	public bool finishInitChecked;
	public bool isActiveDialog;

	/// <summary>
	/// LateUpdate does its panel work only when the runtime type is listed here, so a subclass not
	/// in the list skips it.
	/// </summary>
	public System.Collections.Generic.List<Type> setDirtySafeList = new System.Collections.Generic.List<Type>
	{
		typeof(DialogController),
		typeof(AgreementController),
		typeof(PlayerProfileDialog)
	};


	void Awake(){
		AwakeType = types.STOP;
		StartCoroutine (checkFinishInit ());
	}

	void LateUpdate () {

		if (!setDirtySafeList.Contains(GetType())) {
			return;
		}

		// A frame without a panel only looks one up; the refresh and the transform reset start on
		// the next frame.
		if (!panel) {
			panel = gameObject.GetComponentInChildren<UIPanel> ();
			return;
		}

		// Forces a panel redraw every frame while the animator is not driving it, then pins the
		// panel to the local origin, unit scale and no rotation.
		if (panel.isActiveAndEnabled && !isMecanimEnable) {
			panel.SetDirty ();
		}


		panel.transform.localPosition = UnityEngine.Vector3.zero;
		panel.transform.localScale = UnityEngine.Vector3.one;
		panel.transform.rotation = UnityEngine.Quaternion.Euler (UnityEngine.Vector3.zero);


	}
	IEnumerator checkFinishInit () {
		// Polls once per frame until the background frame reports its progress finished, then
		// plays the close animation so the dialog starts hidden.
		while (!LocationEntityBase<BackGroundFrame>.getInstance ().isProgressFinish) {
			yield return true;
		}
		Close ();
		finishInitChecked = true;
		yield break;
	}


	void Init (VALVORIASendMessageTelegram args) {
		// The object name must be a selector name or Enum.Parse throws; aliases map different
		// names to the same button, and Add throws if that button is already registered.
		var key = (selector)Enum.Parse (typeof(selector), args.gameObject.name);
		buttons.Add (key, args.gameObject);

		// The help button's telegram parameter becomes the web page subcategory that the help
		// callback opens.
		if (key == selector.help) {
			webview_help = args.Parameter;
		}
	}
	void Init_Animator (VALVORIASendMessageTelegram args) {
		// Makes this the shared instance and the request manager's dialog; a later call replaces
		// both.
		instance = this;
		DialogRequestManager.getInstance ().dialog = this;

		// Freezes every rigidbody under the telegram's object so physics cannot move the dialog
		// parts.
		Rigidbody[] rigidbodies = args.gameObject.GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody r in rigidbodies) {
			r.constraints = RigidbodyConstraints.FreezeAll;
		}

	}
	void Attach_DialogInstance (VALVORIASendMessageTelegram args) {
		dialoginstance = args.gameObject;
	}
	#endregion

	#region "Functions"
	public class Customize {
		public string text;
		public Action action;
		public Customize() { }
		public Customize(string text, Action action) { this.text = text; this.action = action; }
	}
	public class DialogSetting {
		public UnityEngine.GameObject target;
		public UnityEngine.GameObject alpha_target;
		public float tween_movetime;
		public UnityEngine.Vector3 tween_scale;
		public float tween_alpha;
		public UnityEngine.Vector3 pos;
		public iTween.EaseType tween_type;
	}

	#endregion
	#region "SelectorFunction"

	//汎用ダイアログボタン

	public static void ActionOfSubmit () {
		_Execute_Dialog_Action_Of_Selector (selector.submit);
	}
	public static void ActionOfNo () {
		_Execute_Dialog_Action_Of_Selector (selector.no);
	}
	public static void ActionOfYes () {
		_Execute_Dialog_Action_Of_Selector (selector.yes);
	}
	public static void ActionOfHelp () {
		_Execute_Dialog_Action_Of_Selector (selector.help);
	}

	public static void ActionOfClose(){
		_Execute_Dialog_Action_Of_Selector (selector.close);
	}

	public static void _Execute_Dialog_Action_Of_Selector (selector type) {

		// While the large dialog is open, presses go to it instead; otherwise a missing instance
		// or a button with no callback does nothing.
		if (LargeDialogController.IsActiveMyDialog) {
			LargeDialogController._Execute_Dialog_Action_Of_Selector (type);
			return;
		}

		if (instance == null) {
			return;
		}
		if (!instance.callbacks.ContainsKey (type)) {
			return;
		}

		Action action = instance.callbacks [type];
		if (action != null) {
			action ();
		}

		// Help leaves the dialog and its callbacks in place; the other four end it, so callbacks
		// are cleared after the action has run.
		if ((type == selector.yes || type == selector.no || type == selector.submit || type == selector.close)) {

			instance.ClearCallbackActions();
			DialogRequestManager.Selected ();//dialogがクローズされたらactiveを    False
		}
	}

	#endregion


	#region "SetActive"
	/// <summary>
	/// Messages.get returns one comma-separated string: header, body, yes label, no label; a comma
	/// inside any part shifts the later indices. Each wrapped action runs the caller's action, then
	/// removes the current request.
	/// </summary>
	public static void Show (UnityEngine.Transform ins, string key,Action yes, Action no, object[] p = null) {
		var messages = Messages.get (ins, key, p).Split (',');
	
		var setting = new Dictionary<selector, Customize> {
			{selector.yes , new Customize {
					text = messages[2],
					action = ()=>{
						if(yes != null)
							yes();
						setActive(false);
					}
				}
			},
			{selector.no, new Customize {
					text = messages[3],
					action = ()=>{
						if(no != null)
							no();
						setActive(false);
					}
				}

			}
		};

		setActive (messages, setting);
	}


	/// <summary>
	/// Same layout as the two-button Show, with index 2 as the single submit label.
	/// </summary>
	public static void Show(UnityEngine.Transform ins, string key, Action submit, object[] p = null) {
		var messages = Messages.get (ins, key, p).Split (',');
		var setting = new Dictionary<selector, Customize> {
			{selector.submit, new Customize {
					text = messages[2],
					action = ()=>{
						if(submit != null)
							submit();
						setActive(false);
					}
				}

			},
		};

		setActive (messages, setting);
	}


	public static int setActive (string message, Action yes, Action no) {
		return setActive (new[]{Define._dialog_head_text, message, "はい", "いいえ" }, yes, no);
	}

	//はい、いいえありのSetActive
	public static int setActive (string[] message, Action yes, Action no) {
		// message needs four entries: header, body, yes label and no label; only the first two are
		// passed on as dialog text.
		var setting = new System.Collections.Generic.Dictionary<selector, Customize> {
			{
				selector.yes , new Customize {
					action = yes,
					text = message[2]
				}
			},
			{selector.no, new Customize {
					action = no,
					text = message[3]
				}
			}
		};
		return setActive (new[]{ message[0], message[1] }, setting, DialogRequestManager.Request.RequestType.message);
	}
	/// <summary>
	/// Expects the header, body and submit label at indices 0 to 2.
	/// </summary>
	public static int setActive (string[] message, Action submit) {
		var setting = new System.Collections.Generic.Dictionary<selector, Customize> {
			{selector.submit, new Customize {
					action = submit,
					text = message[2]
				}
			}
		};
		return setActive (new[]{ message[0], message[1] }, setting, DialogRequestManager.Request.RequestType.message);
	}
		
	public static int setActive (string header, string message, Dictionary<selector, Customize> setting) {
		return setActive (new[]{ header, message }, setting, DialogRequestManager.Request.RequestType.message);
	}



	public static int setActive (string message, System.Collections.Generic.Dictionary<selector, Customize> setting) {
		return setActive (new[]{ Define._dialog_head_text, message }, setting, DialogRequestManager.Request.RequestType.message);
	}


	//ボタンなしのSetActive
	public static int setActive (string[] messages, DialogRequestManager.Request.RequestType type = DialogRequestManager.Request.RequestType.waiting) {
		return setActive (messages, new Dictionary<selector, Customize> (), type);
	}



	static int largemessage_border {
		get {
			// Without LoaderSetting the defaults are a body of 20 characters or 4 line-break
			// characters.
			return !LoaderSetting.instance ? 20 : LoaderSetting.instance.dialogsetting.largemessage_border;
		}
	}

	static int largemessage_lines {
		get {
			return !LoaderSetting.instance ? 4 : LoaderSetting.instance.dialogsetting.largemessage_lines;
		}
	}

	/// <summary>
	/// Counts c by removing every occurrence and comparing lengths: for "a,b,c" and ',' that is 5 -
	/// 3 = 2.
	/// </summary>
	public static int CountChar (string s, char c) {
		return s.Length - s.Replace (c.ToString (), string.Empty).Length;
	}

	/// <summary>
	/// Both characters count separately, so a carriage return and line feed pair counts twice
	/// toward largemessage_lines.
	/// </summary>
	static string linebreak = "\n\r";
	//汎用 SetActive
	public static int setActive (string[] messages, Dictionary<selector, Customize> setting, DialogRequestManager.Request.RequestType type = DialogRequestManager.Request.RequestType.message) {

		// With no buttons the request type becomes waiting, unless it is already waiting or
		// Connecting.
		if (setting == null || setting.Count == 0) {
			if (type != DialogRequestManager.Request.RequestType.waiting && type != DialogRequestManager.Request.RequestType.Connecting) {
				var pre_type = type;
				type = DialogRequestManager.Request.RequestType.waiting;
				Debug.Log ("dialog change type to @ {0} ...{1}", pre_type, type);
			}
		}
		// Logged only when messages has a non-null body at index 1.
		if (messages.Length > 1 && messages [1] != null)
			Debug.Log ("<color=#ff5500>entry dialog  ...check message @ length: {0}, linebreak: {1}</color>", messages [1].Length, messages [1].Where (c => linebreak.IndexOf (c) > -1).Count ());

		// Bodies of at least largemessage_border characters, or with at least largemessage_lines
		// line-break characters, go to the large dialog, whose return value is passed back; with
		// the defaults, three lines joined by two carriage return and line feed pairs (four such
		// characters) qualify.
		if (messages.Length>1&&!string.IsNullOrEmpty (messages[1]) && (messages[1].Length >= largemessage_border || messages[1].Where (c => linebreak.IndexOf (c) > -1).Count ()>= largemessage_lines)) {
			Debug.Log ("...call Large Dialog");
			var LargeDialog = LargeDialogController.setActive (messages,setting, type);
			return LargeDialog;
		}

		// The hash of a fresh object identifies the request; callers pass it to setActiveFalse to
		// withdraw it.
		var hash = new System.Object ().GetHashCode ();
		// With no entries the title is a placeholder, with one it is the header, otherwise the
		// header and body joined by " + ".
		string title = messages.Length <= 0 ? "blank-title" : messages.Length <= 1 ? messages[0] : string.Format("{0} + {1}",messages[0],messages[1]);
		// The request carries a lambda that creates the setActiveRequest coroutine, so nothing is
		// shown until DialogRequestManager runs it.
		var item = new DialogRequestManager.Request (hash, title, () => setActiveRequest (messages, setting), type);

		DialogRequestManager.Add (item);

		return hash;
	}


		
	public static void setActive (bool bl, Action callback = null) {
		if (bl) {
			Debug.Log ("<color=#ff5500>normal dialog open</color>");
			setActiveTrue (callback);


		} else {
			Debug.Log ("<color=#ff5500>normal dialog close</color>");
			// Closing withdraws whichever request DialogRequestManager holds as current, passing
			// the callback along.
			setActiveFalse (DialogRequestManager.getInstance().currentHashCode, callback);


		}
	}

	public static void setActiveTrue (Action callback = null) {
	}

	public static void setActiveFalse (int hash, Action callback = null) {
		// A hash that is no longer queued is ignored.
		if (DialogRequestManager.Containts (hash)) {
			var match = false;
			DialogRequestManager.Remove (hash, ref match);

			//currentHashCodeと合致した場合
			if (match) {
				DialogRequestManager.SetCallback (callback);
			}
		}
	}

	public static void Close (Action callback = null) {
		if (instance != null) {
			lock (instance) {//dialog.activeButton.cs instance が競合しないように
				if (callback == null) {
					callback = () => {
					};
				}
				// Plays the close animation; ExecuteDialog takes the same lock around its open
				// animation.
				instance.ExecuteDialogAnimate (false,callback);
			}
		}
	}

	//並列処理
	public static IEnumerator setActiveRequest (string[] messages, Dictionary<selector, Customize> setting) {
		// Waits until the instance exists and its startup close has finished.
		while (!instance || !instance.finishInitChecked) {
			yield return true;
		}

		instance.ExecuteDialog (messages, setting);
		// requestFlag stays true until ExecuteDialogAnimate(false) runs, so this coroutine lasts
		// until the dialog closes.
		while (instance.requestFlag) {
			yield return true; 
		}

		yield break;
	}

	public IEnumerator checkDisableDialog (Action callback) {
		// Waits while any request is queued and the dialog is active in the hierarchy, then runs
		// callback once.
		while (isEntryDialog () && instance.gameObject.activeInHierarchy) {
			yield return true;
		}
		callback ();
		yield break;
	}
	public static bool isEntryDialog () {
		return DialogRequestManager.Count () > 0;
	}

	//汎用 アニメーション
	public bool requestFlag;

	void ExecuteDialog (string[] messages, Dictionary<selector, Customize> setting) {
		string head = messages.Length > 0 ? messages [0] : "";
		string body = messages.Length > 1 ? messages [1] : "";
		Debug.Log ("<color=#ff5500>Normal ExecuteDialog : {0}/ {1}</color>", head, body);
		AudioManager2.Instance.ReqSE(AudioClipsetting.CallSE.se_Window.ToString(), Singleton<AudioManager_DefineSetting>.GetInstance().assetBundleCmn);

		lock (instance) {
			ExecuteDialogAnimate (true);
		}
		head_label.text = string.Format (Define._dialog_head_message_format, head.Trim ());
		label.text = string.Format (Define._dialog_message_format, body.Trim ());
		Debug.Log ("label : {0}", LoadUri.getUriName (label.transform));
		ClearCallbackActions ();
		// GetNames lists aliases too, so each button is visited once per name mapping to it; every
		// pass applies the same setting, so the repeats change nothing.
		foreach (string key in Enum.GetNames (typeof(selector))) {
			var _key = (selector)Enum.Parse (typeof(selector), key);
			if (buttons [_key] == null) {
				continue;
			}
			// Buttons absent from setting are hidden; present ones are shown, with a null action
			// disabling the image button and a null text hiding the button again.
			if (!setting.ContainsKey (_key)) {
				buttons [_key].SetActive (false);
				continue;
			}
			buttons [_key].SetActive (true);

			if (setting [_key].action != null) {
				var btn = buttons [_key].GetComponentInChildren<UIImageButton> ();

				if (btn != null) {
					btn.enabled = true;
				}

				// Only buttons with an action get a callback, so a shown but disabled button adds
				// nothing to callbacks.
				callbacks [_key] = setting [_key].action;
			} else {
				var btn = buttons [_key].GetComponentInChildren<UIImageButton> ();

				if (btn != null) {
					btn.enabled = false;
				}
			}

			if (setting [_key].text != null) {
				var text = buttons [_key].GetComponentInChildren<UILabel> ();
				if (text != null) {
					text.text = setting [_key].text.Trim ();
				}
			} else {
				buttons [_key].SetActive (false);
			}
		}

		// Help is hidden whenever any callback exists. An action that the setting gave help is
		// replaced here.
		if (callbacks.Count > 0) {
			buttons [selector.help].SetActive (false);

			// The lambda captures the help subcategory as it is now; pressing help hides the
			// dialog and hands a web page banner state to BackGroundFrame, and that state's
			// AddCallback reactivates the dialog and replays the open animation.
			var webviewsetting = new BannerList { SubCategory = webview_help };
			callbacks [selector.help] = () => {
				if (instance)
					instance.gameObject.SetActive (false);

				var add_state = new LLState_WebPageBanner (webviewsetting,isBeginAnimate:false);
				add_state.AddCallback = () => {
					instance.gameObject.SetActive (true); 
					instance.setBool (types.IN, ()=> {
						instance.panel.SetDirty();
					},true);
				};
				BackGroundFrame.additive_state = add_state;

			};
		}


	}



	void ExecuteDialogAnimate (bool bl, Action callback = null) {
		Debug.Log ("<color=#ff5500>normal dialog {0}</color>",bl);
		requestFlag = bl;
		// Closing while neither dialog is active only clears requestFlag; the callback is not run.
		if (!bl && !IsActiveDialog) {
		} else {
			var hundle = "DialogController.ExecuteDialogAnimate";

			gameObject.SetActive (true);
			if (bl) {
				setBool (types.IN, () => { instance.panel.SetDirty();}, true);
			} else {
				// The callback, or a no-op, runs after the close animation, and then this handle's
				// screen mask is released.
				setBool (types.OUT, () => {
					if (callback == null) {
						callback = () => { };
					}
					callback ();
					Debug.Log ("***ScreenMaskController.setActive : DialogController.ExecuteDialogAnimate 739 : false : key=" + hundle);
					ScreenMaskController.setActive (false, hundle);
				}, true);

			}

		}
	}

	protected void ClearCallbackActions () {
		callbacks.Clear ();
	}
	//**************アニメーション
	protected virtual IEnumerator Play (NGUIUtil_TweenController.Setting setting, bool tomasking = false) {

		// Activates the target, sets the screen mask to tomasking, waits 1.5 times the tween time
		// and deactivates the target only when unmasking; a time of 2 gives a 3-second wait.
		setting.target.SetActive (true);
		var hundle = "DialogController.Play.toScreenMaskController";

		Debug.Log("***ScreenMaskController.setActive : DialogController.Play 771 : "+ tomasking +" : key=" + hundle);
		ScreenMaskController.setActive (tomasking, hundle);
		yield return new UnityEngine.WaitForSeconds (setting.time*1.5f);

		if (!tomasking) {
			setting.target.SetActive (false);
		}
		yield break;
	}

	/// <summary>
	/// Index 0 is the opening tween and 1 the closing one; the base GetSetting returns null, whose
	/// fields Get reads, so a subclass must override GetSetting before these are used.
	/// </summary>
	protected virtual NGUIUtil_TweenController.Setting Enable () {
		return Get (GetSetting(0));
	}

	protected virtual NGUIUtil_TweenController.Setting Disable () {
		return Get (GetSetting(1));
	}
	/// <summary>
	/// Same end state as Disable with zero duration, for an instant hide; Unconcealed does the same
	/// for Enable.
	/// </summary>
	protected virtual NGUIUtil_TweenController.Setting Hidden () {
		var result = Disable ();
		result.time = 0;
		return result;
	}

	protected virtual NGUIUtil_TweenController.Setting Unconcealed () {
		var result = Enable ();
		result.time = 0f;
		return result;
	}

	protected virtual DialogSetting GetSetting (int index){
		return null;
	}

	public static NGUIUtil_TweenController.Setting Get (DialogSetting setting) {
		var result = new NGUIUtil_TweenController.Setting ();
		result.target = setting.target;
		result.alpha_target = setting.alpha_target;

		result.time = setting.tween_movetime;
		result.pos = setting.pos;
		result.scale = setting.tween_scale;
		result.alpha = setting.tween_alpha;

		result.easetypes = new[]{
			setting.tween_type,
			setting.tween_type,
			setting.tween_type
		};
		return result;
	}

	/// <summary>
	/// Needs the instance; applies the flag to this body label and to the large dialog's.
	/// </summary>
	public static void StaticChangeUseEncoding (bool use_encode) {
		instance.ChangeUseEncording (use_encode);
	}
	void ChangeUseEncording (bool use_encode) {
		label.supportEncoding = use_encode;
		LargeDialogController.StaticChangeUseEncoding (use_encode);
	}
	#endregion
}
