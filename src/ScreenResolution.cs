/*
 * Applies one of the loader's screen presets by index, and can choose that index by measuring
 * frame rate. Set captures the change as a deferred action and restarts ScreenChangeCoroutine.
 * That coroutine masks the screen, turns off the 3D background camera, applies resolution, frame
 * rate and shader LOD, waits, then restores the camera and unmasks. Awake applies the saved
 * quality index. _checkGraphicPerformance picks an index from sampled frame times, applies it
 * through Set and saves it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenResolution : SingletonByMonoBehaviour<ScreenResolution> {

	public static readonly Vector2 min_screen_size = new Vector2(640,360);
	/// <summary>
	/// Set only on the first Awake and kept static, so later instances take the aspect from the
	/// original screen, not from a resolution this class already applied.
	/// </summary>
	public static Vector2 start_screen_size;
	public Rect aspect;
	public int current;
	public checkGraphicPerformanceStep autocheck_step = checkGraphicPerformanceStep.None;
	public APEvent_Lobby_OtherSettings.GraphicQuality autocheck_quality;
	[System.Serializable]
	public class Setting
	{
		[System.NonSerialized]
		public int towidth;
		[System.NonSerialized]
		public int toheight;
		[System.NonSerialized]
		public Rect rect;
		public int width = 1280;
		public int framerate = 60;
		public bool fullscreen = true;
		public int maximumLOD = 9999;

		/// <summary>
		/// The output size scales the preset width by the aspect rect; for example, width 1280 with
		/// an aspect of 1 by 0.5625 gives 1280 by 720.
		/// </summary>
		public void setToScreen(){
			rect = SingletonByMonoBehaviour<ScreenResolution>.Instance.aspect;
			towidth = (int)(width * rect.width);
			toheight = (int)(width * rect.height);
		}
	}
	public List<Setting> settings{
		get { 
			// Null while LoaderSetting has no instance; Set indexes this list, so LoaderSetting
			// must be loaded first.
			return (LoaderSetting.instance == null) ? null : LoaderSetting.instance.ScreenResolutionSettings; 
		}
	}

	public bool isAwakeSet = false;
	protected override void Awake()
	{
		base.Awake();
		isAwakeSet = true;
		LocationEntityBase<BackGroundFrame>.getInstance().OffCamera();
		if(BackGroundFrame.data_other_settings == null){
			Debug.LogWarning("data_other_settings is null");
		}

		if(start_screen_size == Vector2.zero){
			start_screen_size = new Vector2(Screen.width,Screen.height);
		}

		aspect = AspectUtility.calcScreenAspect(start_screen_size.x,start_screen_size.y);

		if(BackGroundFrame.data_other_settings != null){
			// Without saved data, current keeps its serialized value.
			current = BackGroundFrame.data_other_settings.graphic_quality;
		}
		Set(current);
	}

	public Setting Set(int next){
		current = next;
		Setting s = settings[current];
		s.setToScreen();
		// The change is only captured here and runs later in the coroutine; each call replaces it,
		// and restarting the coroutine by name means only the latest request is applied.
		ScreenChangeAction = delegate() {
			bool fullscreen = s.fullscreen;
			Screen.SetResolution(s.towidth, s.toheight,fullscreen,s.framerate);
			Shader.globalMaximumLOD = s.maximumLOD;
			var message = "<color=#FFFF00>ScreenResolution Set: {0}\n{1}, {2}, {3}, {4}, {5}</color>";
			Debug.Log(
				message,
				next,
				s.towidth, s.toheight,
				fullscreen,
				s.framerate,
				s.maximumLOD
				);
		};
		StopCoroutine("ScreenChangeCoroutine");
		StartCoroutine("ScreenChangeCoroutine");
		return s;
	}
	private System.Action ScreenChangeAction = delegate() {};
	/// <summary>
	/// x is the mask-in time and pre-change wait, y the wait after the change, and z the mask-out
	/// time and final wait, all in seconds.
	/// </summary>
	private Vector3 times{
		get { 
		if(!LocationEntityBase<BootFrame>.getInstance()){
				return LoaderSetting.instance.ScreenResolutionBootTime;
			}else{
				return LoaderSetting.instance.ScreenResolutionTimeSetting;
			}
		}
	}
	IEnumerator ScreenChangeCoroutine(){
		float time = times.x;
		//マスクが開いていたら閉じる
		while(!OneTimeMaskManager.instance){
			yield return true;
		}
		OneTimeMaskManager.InMask(this,times.x);
		while((time -= Time.deltaTime) > 0){ yield return true; }
		// 3D背景をOFF
		LocationEntityBase<BackGroundFrame>.getInstance().OffCamera();
		//解像度変更
		yield return true;
		// One frame after the camera goes off, the captured change runs once and is cleared.
		ScreenChangeAction();
		ScreenChangeAction = null;
		//解像度変更後待機
		time = times.y;
		while((time -= Time.deltaTime) > 0){ yield return true; }
		yield return true;
		
		// 3D背景をON
		if(OnBoot.instance) OnBoot.instance.ClearAwakeBGPrefab();
		LocationEntityBase<BackGroundFrame>.getInstance().OnCamera();

		//マスクを開閉マンに供給
		OneTimeMaskManager.OutMask(this,times.z);
		//マスク待ち
		time = times.z;
		while((time -= Time.deltaTime) > 0){ yield return true; }
		// isAwakeSet stays true until the first full change, including the mask-out wait, has
		// finished.
		isAwakeSet = false;
	}

	[ContextMenu("SetNextMode")]
	public Setting SetNextMode()
	{
		// Cycles through the presets: with three entries, current 2 becomes 3 and wraps to 0.
		current++;
		if(settings.Count <= current){
			current = 0;
		}
		return Set (current);
	}

	[ContextMenu("checkGraphicPerformance")]
	public void checkGraphicPerformance(){
		StopCoroutine("_checkGraphicPerformance");
		StartCoroutine("_checkGraphicPerformance");
	}

	public enum checkGraphicPerformanceStep{
		None,Start,Stop
	}

	private IEnumerator _checkGraphicPerformance(){
		autocheck_step = checkGraphicPerformanceStep.Start;
		var setting = LoaderSetting.instance.graphicPerformanceSetting;
		// Hash code plus frame count gives this run its own mask key, so the same key both shows
		// and later hides the mask.
		var muskkey = string.Format("checkGraphicPerformance.{0}.{1}",""+GetHashCode(),""+Time.frameCount);
		Debug.Log("***ScreenMaskController.setActive : ScreenResolution._checkGraphicPerformance 182 : true : key="+muskkey);
		ScreenMaskController.setActive(true,muskkey);

		int checkframe = setting.checkframe;
		float check = 0;
		int hit = 0;

		while(true){
			checkframe--;

			check = 1.0f / Time.deltaTime;
			// Slow frames need not be consecutive; with the defaults, any two frames at 30 fps or
			// less (deltaTime of about 0.033 s or more) within 120 frames mean low spec.
			if(setting.fps_border >= check) hit++;
			Debug.Log("check quality...\n check:{0}/{1}, hit:{2}/{3}, checktime:{4}/{5}",check,setting.fps_border,hit,setting.fps_under_count,checkframe,setting.checkframe);

			if(hit >= setting.fps_under_count){
				break;
			}else if(checkframe <= 0){
				break;
			}
			yield return true;
		}

		// The chosen GraphicQuality is cast to an int and used as an index into settings, so the
		// enum order must match the preset list order.
		int toindex = (int)(hit >= setting.fps_under_count ? setting.setting_lowspec : setting.setting_normal).graphic;
		Set(toindex);

		if(BackGroundFrame.data_other_settings != null){
			BackGroundFrame.data_other_settings.graphic_quality = toindex;
			BackGroundFrame.data_other_settings.quality_checked = true;
			BackGroundFrame.SaveOtherSettings();
		}

		Debug.Log("***ScreenMaskController.setActive : ScreenResolution._checkGraphicPerformance 217 : false : key="+muskkey);
		ScreenMaskController.setActive(false,muskkey);

		autocheck_quality = (APEvent_Lobby_OtherSettings.GraphicQuality)toindex;
		autocheck_step = checkGraphicPerformanceStep.Stop;
	}

	private void SetSettingMessage(int index){
		string[] lines = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"ScreenResolution.GraphicQuality").Split(',');
		string sel = lines.Length <= index ? "* * * *" : lines[index];

		string[] message = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"ScreenResolution.SetSettingMessage", sel).Split(',');

		// The message must split into at least three comma parts, since the third labels the s2
		// button, which closes the dialog.
		DialogController.setActive( message
						, new Dictionary<DialogController.selector,DialogController.Customize>(){{ 
				DialogController.selector.s2,
				new DialogController.Customize(){
					text = message[2],
					action = delegate() {
						DialogController.setActive(false);
					},
				}
			},}
						, DialogRequestManager.Request.RequestType.message
		);

		Debug.Log ("index : {0} / GraphicQuality.Lenght: {1}", index, lines.Length);
	}
}
