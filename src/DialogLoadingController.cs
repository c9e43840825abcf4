/*
 * Shows a download progress dialog whose slider eases toward the overall asset-bundle progress,
 * with a label rebuilt from localized messages. Callers drive it through the static setActive. It
 * stores the current loader, shows or hides the dialog when the state changes, and starts the
 * per-frame slider coroutine. Progress combines the count of finished reservations in
 * AssetBundleDLFromXML with the active loader's own fraction. Once the background frame reports
 * its progress finished, hidden attaches a panel fader, which view needs before it can show or
 * hide anything. A separate debug-only class prints the panel states of this and related dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DialogLoadingController : DialogController {
	/// <summary>
	/// Set in Awake; setActive and download_progress_parcent check it for null, but the message
	/// builders read it directly.
	/// </summary>
	private static DialogLoadingController instance = null;
	/// <summary>
	/// Selects the all-download label text in _setLabel, which takes precedence over the
	/// cache-check and single-download texts.
	/// </summary>
	public bool isAllDownload = false;

	public static float[] tween_movetime	= new float[]{ .2f,.2f,.01f };
	public static float[] tween_alpha		= new float[]{ 1,0,0 };
	public static Vector3[] tween_scale		= new Vector3[]{ Vector3.one,Vector3.one,Vector3.one };
	public static Vector3[] pos				= new Vector3[]{ Vector3.zero,Vector3.zero,Vector3.zero };
	public static iTween.EaseType[] tween_type = new iTween.EaseType[]{ iTween.EaseType.easeOutQuad,iTween.EaseType.easeInQuad,iTween.EaseType.easeInOutQuad };

	[Serializable] public class CheckReserve{ public string name;public bool check; }

	private float gaugespeed { get{
		return !LoaderSetting.instance ? 1.0f : LoaderSetting.instance.setting_AssetBundleLoad.gaugespeed;
	}}

	public static DialogLoadingController getInstance() { return instance;}

	void Awake(){
		instance = this;

		// The monitor overlay is attached to the background frame object only in development
		// builds.
		if( Debug.isDebugBuild ){
			LocationEntityBase<BackGroundFrame>.getInstance().gameObject.AddComponent<ColligionMonitor>();
		}

		StartCoroutine(checkFinishInit());
	}

	System.Collections.IEnumerator checkFinishInit(){
		// Polls once per frame; hidden runs only after the background frame is ready, since the
		// fader it builds takes that frame as its location.
		while( !LocationEntityBase<BackGroundFrame>.getInstance().isProgressFinish ){
			yield return true;
		}
		hidden();
	}

	public static List<AssetBundleDLFromXML.ReserveStatus> reserve { get{ return AssetBundleDLFromXML.information_reserve_collection;}}

	//パーセント算出
	public static float download_progress_parcent { get {
		return !instance ? 0 : instance.progress * 100;
	}}

	/// <summary>
	/// Counts reservations marked done plus one for the one in progress, capped at the total: with
	/// 2 of 4 done it is 3, and with 4 of 4 done it stays 4.
	/// </summary>
	public static int progress_count { get {
		int result = reserve.Where((c)=>(c.Value==true)).ToArray().Count()+1;
		return result<reserve_count ? result : reserve_count;
	}}

	public static int reserve_count { get{ return reserve.Count();}}

	private UILabel _label = null;
	/// <summary>
	/// Cached lazily from the first UILabel child; Attach_Label can replace it with a label from
	/// another object.
	/// </summary>
	private UILabel label { get { 
		if( !_label ){
			_label = gameObject.GetComponentInChildren<UILabel>();
		}
		return _label;
	} set {
			_label = value;
	}}
	private UIPanel _panel = null;
	private UIPanel panel { get { 
		if( !_panel ){
			_panel = gameObject.GetComponentInChildren<UIPanel>();
		}
		return _panel;
	} set {
		_panel = value;
	}}
	private void Attach_Label( VALVORIASendMessageTelegram args ){
		label = args.gameObject.GetComponentInChildren<UILabel>();
	}

	private LoadAssetBundles_Containts _loader = null;
	protected bool isCacheLoader { get{
		return _loader!=null && _loader.isCacheLoader;
	}}
	/// <summary>
	/// プログレスバー表示処理の制御
	/// </summary>
	private bool isEnableGauge { get{
		// The gauge is skipped only for a lone reservation loaded by a cache loader; with no
		// loader, isCacheLoader is false, so the gauge is enabled.
		return reserve_count>1 || !isCacheLoader;
	}}

	private float _lastProgress = 0;
	private int lastProgressFrame = 0;
	/// <summary>
	/// Computed at most once per frame and cached by frame number, so the several reads per frame
	/// by the slider and label code share one value.
	/// </summary>
	private float progress { get {
		if( lastProgressFrame == Time.frameCount ){
			return _lastProgress;
		}
		// With no loader, the last computed value is returned unchanged.
		if( _loader!=null ){
			System.Func<int> getprogress = new System.Func<int>(()=>{
				// For several reservations, finished ones count as whole steps. With 4 reserved,
				// progress_count 3 and a loader at 0.5, (2 + 0.5) / 4 = 0.625, which becomes 6250
				// and then 0.625 again; truncating to an int keeps four decimal places.
				return (int)((( reserve_count<=1 ? _loader.progress : ( (progress_count-1 + _loader.progress) / reserve_count )) * 10000));
			});
			var calc = getprogress();
			float recalc = calc * .0001f;
			// Clamped to at most 1.
			_lastProgress = recalc <= 1 ? recalc : 1;
			lastProgressFrame = Time.frameCount;
			return _lastProgress;
		}
		return _lastProgress;
	}}

	private float sliderprogress { get {
		return slider ? slider.value : 0;
	}}

	[SerializeField] private UISlider _slider = null;
	private UISlider slider { get{ 
		if( !_slider ){
			_slider = GetComponentInChildren<UISlider>();
		}
		return _slider;
	}}

	private UnityEngine.Coroutine lastProgressCoroutine = null; 
	private UnityEngine.Coroutine lastcheckProgressGaugeCoroutine = null; 

	/// <summary>
	/// Deactivation stops this object's coroutines, so the handle is cleared to let setProgress
	/// start a new one after reactivation.
	/// </summary>
	void OnDisable(){
		lastProgressCoroutine = null;
		ResetTimer();
	}
	void OnEnable(){
		ResetTimer();
	}
	/// <summary>
	/// Destroys Timer components on this object and its children, inactive ones included, which
	/// removes any Timer left by view's hide path.
	/// </summary>
	private void ResetTimer(){
		foreach( var timer in gameObject.GetComponentsInChildren<Timer>(true) ){
			Destroy(timer);
		}
	}


	/// <summary>
	/// When the dialog is inactive, the callback runs at once; otherwise any earlier wait is
	/// stopped and replaced.
	/// </summary>
	private void checkProgressGauge(System.Action callback){
		if( instance.gameObject.activeInHierarchy ){
			if( lastcheckProgressGaugeCoroutine!=null ){
				StopCoroutine( lastcheckProgressGaugeCoroutine );
			}
			lastcheckProgressGaugeCoroutine = StartCoroutine( checkProgressGaugeCoroutine(callback) );
		}
		else{
			callback();
		}
	}
	private IEnumerator checkProgressGaugeCoroutine( System.Action callback ){
		int limittime = 360;
		// Waits until the slider has caught up with progress, giving up after 360 frames, about
		// six seconds at 60 frames per second.
		while( sliderprogress!=progress && limittime-- > 0 ){ yield return true; }
		callback();
	}

	private void setProgress(){
		// Only one slider coroutine runs at a time; a call while one is running does nothing.
		if( instance.gameObject.activeInHierarchy && lastProgressCoroutine==null ){
			lastProgressCoroutine = StartCoroutine( setProgressCoroutine() );
		}
	}
	private IEnumerator setProgressCoroutine(){
		// Keeps running while progress is still zero. It ends once the slider equals a nonzero
		// progress, and the next setActive(true) starts it again.
		while( sliderprogress!=progress || progress==0 ){
			_setLabel();
			_setProgress();
			yield return true;
		}
		lastProgressCoroutine = null;
	}
	private void _setProgress(){
		var mSlider = slider;
		if( mSlider!=null ){
			// The slider drops straight down to a lower value but rises by 0.025 per frame, so
			// going from 0 to 0.5 takes 20 frames; the last step is clamped to progress.
			if( mSlider.value > progress ){
				mSlider.value = progress;
			}
			else if( mSlider.value < progress ){
				mSlider.value += .025f;
				if( mSlider.value >= progress ){
					mSlider.value = progress;
				}
			}
		}
	}
	private void _setLabel(){
		if( label!=null ){
			if( isAllDownload ){
				label.text = message().Trim();
			}
			else if( isCacheLoader ){
				label.text = message_cachecheck().Trim();
			}
			else{
				label.text = message_singledownload().Trim();
			}
		}
	}

	/// <summary>
	/// {0,3} pads counts to three characters, and {0,5:f2} gives the percentage with two decimals
	/// in five characters, for example 62.50.
	/// </summary>
	static string message(){
		return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"DialogLoadingController.message"
			,string.Format("{0,3}",progress_count)
			,string.Format("{0,3}",reserve_count)
			,string.Format("{0,5:f2}",instance.sliderprogress*100)
			,download_debug_string
		);
	}
	/// <summary>
	/// With only one reservation, null is passed instead of the count text.
	/// </summary>
	static string message_singledownload(){
		return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"DialogLoadingController.message_singledownload"
			,reserve_count <= 1 ? null : string.Format("{0,3} / {1,3}",progress_count,reserve_count)
			,string.Format("{0,3}",reserve_count)
			,string.Format("{0,5:f2}",instance.sliderprogress*100)
			,download_debug_string
		);
	}
	static string message_cachecheck(){
		return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"DialogLoadingController.message_cachecheck"
			,string.Format("{0,5:f2}％",instance.sliderprogress*100)
			,string.Format("{0,3}",reserve_count)
			,string.Format("{0,5:f2}",instance.sliderprogress*100)
			,download_debug_string
		);
	}

	/// <summary>
	/// Only when the debug load level is above zero: it names the first reservation not yet done,
	/// or lists all keys once every one is done, followed by counts and percent. Otherwise it is
	/// null.
	/// </summary>
	static string download_debug_string { get {
		if( LoaderSetting.instance.Debug_LoadPrefab_Level > 0 ){
			if( reserve.Where((c)=>(c.Value==false)).Count() > 0 ){
				return string.Format("[ debug: {0}: {1}/{2} ({3,5:f2}%)]",reserve.Where((c)=>(c.Value==false)).Select( (c)=>c.Key).ToArray().FirstOrDefault() ?? " - ",progress_count,reserve_count, download_progress_parcent);
			}
			else{
				return string.Format("[ debug: ({0}): {1}/{2} ({3,5:f2}%)]",string.Join(",",reserve.Select( (c)=>c.Key).ToArray()),progress_count,reserve_count, download_progress_parcent);
			}
		}
		return null;
	}}

	/// <summary>
	/// Every call replaces the stored loader, even a hide call with no loader. When the gauge is
	/// disabled, the call returns before view and lastSwtich keeps its old value.
	/// </summary>
	public static void setActive( bool bl , LoadAssetBundles_Containts loader = null){
		if( instance==null ){ return ; }

		instance._loader = loader;
		if( !instance.isEnableGauge ){ return; }

		// view runs only on an actual change of state, while setProgress is requested on every
		// show call.
		if( instance.lastSwtich!=bl ){
			instance.view(bl);
		}
		if( bl ){
			instance.setProgress();
		}
		instance.lastSwtich = bl;
	}

	public bool lastSwtich = false;
	public Attach_UIPanel_Fader fade = null;
	public Timer timer = null;
	private void view(bool bl){
		// Does nothing until hidden has created the fader.
		if( fade ){
			if(timer){ GameObject.DestroyImmediate(timer); }
			if( bl ){
				// Showing abandons a hide that is still waiting for the gauge.
				if( lastcheckProgressGaugeCoroutine!=null ){ StopCoroutine( lastcheckProgressGaugeCoroutine ); lastcheckProgressGaugeCoroutine = null; }
				if( gameObject.activeInHierarchy ){
					fade.panel.alpha = 1;
				}
				gameObject.SetActive(true);
			}
			else{
				// Hiding waits for the gauge to finish, then starts the fade-out and deactivates
				// the object after the fade's time through a Timer. An inactive dialog is left as
				// is.
				if(gameObject.activeInHierarchy){
					instance.checkProgressGauge(()=>{
						timer = gameObject.AddComponent<Timer>();
						timer.WaitForCallback(fade.time,()=>{
							gameObject.SetActive(false);
						});
						fade.Close();
					});
				}
			}
		}
	}
	/// <summary>
	/// Builds a fader on the first UIPanel child with a 0.1 second time, then deactivates the
	/// dialog.
	/// </summary>
	public void hidden(){
		var panel = GetComponentInChildren<UIPanel>();
		fade = panel.gameObject.AddComponent<Attach_UIPanel_Fader>();
		fade.location = LocationEntityBase<BackGroundFrame>.getInstance();
		fade.panel = panel;
		fade.time = .1f;
		fade.starttime = 0;
		fade.isStop = true;
		fade.Init();
		gameObject.SetActive(false);
	}
}

/// <summary>
/// In development builds with the debug load level above zero and the monitor setting on, OnGUI
/// lists the active state and each UIPanel's alpha for the loading dialog, the general dialog and
/// the screen mask.
/// </summary>
public class ColligionMonitor : MonoBehaviour {
	[SerializeField]public string mGUIMessage;

	void OnGUI(){
		if( Debug.isDebugBuild && LoaderSetting.instance.Debug_LoadPrefab_Level > 0 ){
			if( !LoaderSetting.instance.USE_COLLIGION_MONITOR ){
				return;
			}
			mGUIMessage = "* * * debug * * * \n";

			if( DialogLoadingController.getInstance() && DialogLoadingController.getInstance().gameObject ){
				mGUIMessage += string.Format("* dialogloading.activeInHierarchy : {0}\n",DialogLoadingController.getInstance().gameObject.activeInHierarchy);
				foreach( var panel in DialogLoadingController.getInstance().GetComponentsInChildren<UIPanel>(true) ){
					mGUIMessage += string.Format("  .uipanel.alpha : {0} / active: {1}\n",panel.alpha,panel.gameObject.activeInHierarchy);
				}
			}
			
			if( DialogController.instance && DialogController.instance.gameObject ){
				mGUIMessage += string.Format("* dialog.activeInHierarchy : {0}\n",DialogController.instance.gameObject.activeInHierarchy);
				foreach( var panel in DialogController.instance.GetComponentsInChildren<UIPanel>(true) ){
					mGUIMessage += string.Format("  .uipanel.alpha : {0} / active: {1}\n",panel.alpha,panel.gameObject.activeInHierarchy);
				}
			}

			if( ScreenMaskController.getInstance() && ScreenMaskController.getInstance().gameObject ){
				mGUIMessage += string.Format("* collidermusk.activeInHierarchy : {0}\n",ScreenMaskController.getInstance().gameObject.activeInHierarchy);
				foreach( var panel in ScreenMaskController.getInstance().GetComponentsInChildren<UIPanel>(true) ){
					mGUIMessage += string.Format("  .uipanel.alpha : {0} / active: {1}\n",panel.alpha,panel.gameObject.activeInHierarchy);
				}
			}

			// Drawn in a 300-pixel column at the top right of the screen.
			GUILayout.BeginArea(new Rect(Screen.width-300,10,300,9999));
			GUILayout.TextArea(mGUIMessage);
			GUILayout.EndArea();
			
		}
	}
}
