/*
 * Shows a native WebViewObject over part of the screen and turns messages from the page into game
 * state changes. Size holds the margins passed to SetMargins in x, y, z, w order, meaning the
 * left, top, right and bottom distances. They come from SetViewSize or ViewSelectScreen, or are
 * parsed from a telegram. Each open path adds a WebViewObject, applies Size and enables the view.
 * Update then hides the view while a dialog is active.
 */
using System;
using UnityEngine;

public class UIUtil_WebView : MonoBehaviour
{
	public enum Commands
	{
		OpenURL,
		ChangeState,
		LLState_WebPageBanner,
		LLState_WebPageBannerSilent,
		PlayFullScreenMovie,
		additive_state,
		next_state,
		adv
	}

	public string url;

	public Vector4 Size;

	public WebViewObject hundle;

	private bool _isenable;

	private bool _isvisible;

	private bool loading;

	/// <summary>
	/// Receives page messages for View and LoadURL, and does nothing by default.
	/// </summary>
	public Action<string> Callback = delegate(string msg)
	{
	};

	[SerializeField]
	private string DebugMessage_LLState_Lobby_DungeonPvPTop = "ChangeState,LLState_Lobby_DungeonPvPTop";

	private string DebugMessage_LLState_Lobby_Gasha = "ChangeState,LLState_Lobby_Gasha,step_gacha_id:27";

	public bool DebugView = true;

	public bool IsVisible
	{
		get
		{
			return _isvisible && hundle != null;
		}
	}

	private void View(VALVORIASendMessageTelegram args)
	{
		// The parameter is the margins, then '@', then the URL. The current time is appended to
		// the URL's query.
		string[] array = args.Parameter.Split('@');
		Size = MyRefretion.convertVector4(array[0].Trim());
		url = array[1].Trim() + "?time=" + DateTime.Now;
		hundle = base.gameObject.AddComponent<WebViewObject>();
		hundle.Init(Callback);
		hundle.LoadURL(url);
		hundle.SetMargins((int)Size.x, (int)Size.y, (int)Size.z, (int)Size.w);
		ChangeEnable(true);
	}

	private void ViewSelectScreen(VALVORIASendMessageTelegram args)
	{
		url = GetURL(args.Parameter);
		UIWidget component = base.gameObject.GetComponent<UIWidget>();
		if (component != null)
		{
			Camera camera = NGUITools.FindCameraForLayer(base.gameObject.layer);
			// NGUI orders corners bottom-left, top-left, top-right, bottom-right. Index 0
			// therefore gives the left and bottom margins, and index 2 the top and right.
			Vector3[] worldCorners = component.worldCorners;
			Vector3[] array = new Vector3[4];
			for (int i = 0; i < worldCorners.Length; i++)
			{
				array[i] = camera.WorldToScreenPoint(worldCorners[i]);
			}
			Size.x = Mathf.Abs(array[0].x);
			// Screen y grows upward, so the top margin is the screen height minus the top-right
			// corner's y.
			Size.y = Mathf.Abs((float)Screen.height - array[2].y);
			Size.z = Mathf.Abs((float)Screen.width - array[2].x);
			Size.w = Mathf.Abs(array[0].y);
			// Converts current-screen pixels to start-resolution pixels. A start width of 1280 on
			// a 640-wide screen gives a factor of 2, turning a 100 px left margin into 200.
			float x = ScreenResolution.start_screen_size.x / (float)Screen.width;
			float y = ScreenResolution.start_screen_size.y / (float)Screen.height;
			Size.x *= x;
			Size.y *= y;
			Size.z *= x;
			Size.w *= y;
			Debug.Log("ScreenResolution x : ", ScreenResolution.start_screen_size.x);
			Debug.Log("ScreenResolution y : ", ScreenResolution.start_screen_size.y);
			Debug.Log("Screen: {0} x {1}", Screen.width, Screen.height);
			for (int j = 0; j < component.worldCorners.Length; j++)
			{
				Debug.Log("widget.worldCorners[{0}]: {1}", j, component.worldCorners[j]);
			}
			for (int k = 0; k < array.Length; k++)
			{
				Debug.Log("WorldToScreenPoint[{0}]: {1}", k, array[k]);
			}
			Debug.Log("SetMargins: {0}", Size);
		}
		hundle = base.gameObject.AddComponent<WebViewObject>();
		hundle.Init(webviewCallback);
		hundle.LoadURL(url);
		// From now on, Update calls hundle.Progress(url) every frame.
		loading = true;
		hundle.SetMargins((int)Size.x, (int)Size.y, (int)Size.z, (int)Size.w);
		ChangeEnable(true);
	}

	[ContextMenu("DebugWebview LLState_Lobby_DungeonPvPTop")]
	private void DebugWebviewCallback_LLState_Lobby_DungeonPvPTop()
	{
		webviewCallback(DebugMessage_LLState_Lobby_DungeonPvPTop);
	}

	[ContextMenu("DebugWebview LLState_Lobby_Gasha")]
	private void DebugWebviewCallback_LLState_Lobby_Gasha()
	{
		webviewCallback(DebugMessage_LLState_Lobby_Gasha);
	}

	private void webviewCallback(string msg)
	{
		Debug.LogWarning("msg : {0}", msg);
		// Messages have the form "command,argument", and the command is matched against Commands
		// member names.
		string[] data = msg.Split(',');
		string text = data[0].Trim();
		if (text == Commands.OpenURL.ToString())
		{
			Application.OpenURL(data[1]);
		}
		else if (text == Commands.ChangeState.ToString() && !APEvent_PlayerGuide.IsHomeTutorial())
		{
			// Reached only outside the home tutorial. During the tutorial, ChangeState falls
			// through to the last else-if, which calls callNonActive on a LoginNotice if one
			// exists.
			Action action = delegate
			{
			};
			// When a Lobby instance exists, its child state changes directly. Otherwise a loading
			// tip is shown and an LLState_Lobby carrying the target type is queued as the next
			// state.
			if ((bool)LocationEntityBase<Lobby>.getInstance())
			{
				action();
				APEvent_Lobby_ChildBase.changeState(Type.GetType(data[1]), true);
			}
			else
			{
				LoadBase.isLoadingTips(true, "UIUtil_WebView.webviewCallback", TipsData.typeCode.login);
				BackGroundFrame.next_state = new LLState_Lobby(Type.GetType(data[1]), action);
			}
		}
		else if (text == Commands.LLState_WebPageBanner.ToString() || text == Commands.LLState_WebPageBannerSilent.ToString())
		{
			BannerList param = new BannerList
			{
				SubCategory = data[1].Trim()
			};
			// Any banner addition state of either kind is removed first, so only the newly queued
			// one remains.
			LLState_WebPageBanner additionStateInstance = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();
			if (additionStateInstance != null)
			{
				LocationEntityBase<BackGroundFrame>.RemoveLocation(additionStateInstance);
			}
			LLState_WebPageBannerSilent additionStateInstance2 = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBannerSilent>();
			if (additionStateInstance2 != null)
			{
				LocationEntityBase<BackGroundFrame>.RemoveLocation(additionStateInstance2);
			}
			if (data[0].Trim() == Commands.LLState_WebPageBanner.ToString())
			{
				BackGroundFrame.additive_state = new LLState_WebPageBanner(param, false);
			}
			else if (data[0].Trim() == Commands.LLState_WebPageBannerSilent.ToString())
			{
				BackGroundFrame.additive_state = new LLState_WebPageBannerSilent(param, false);
			}
		}
		else if (text == Commands.PlayFullScreenMovie.ToString())
		{
			Handheld.PlayFullScreenMovie(data[1].Trim());
		}
		else if (text == Commands.next_state.ToString())
		{
			// Becomes null when the named type is not found or does not implement
			// ILocationLoaderOnState.
			BackGroundFrame.next_state = CreateLocationState(data[1]);
		}
		else if (text == Commands.additive_state.ToString())
		{
			BackGroundFrame.additive_state = CreateLocationState(data[1]);
		}
		else if (text != Commands.adv.ToString() && LocationEntityBase<LoginNotice>.getInstance() != null)
		{
			LocationEntityBase<LoginNotice>.getInstance().state.callNonActive();
		}
		// Runs after every command: it calls the back-button handler of a WebPageBanner, or else
		// callNonActive on an OpenWebView.
		if ((bool)LocationEntityBase<WebPageBanner>.getInstance())
		{
			LocationEntityBase<WebPageBanner>.getInstance().state.OnBackButton();
		}
		else if (LocationEntityBase<OpenWebView>.getInstance() != null)
		{
			LocationEntityBase<OpenWebView>.getInstance().state.callNonActive();
		}
	}

	private static ILocationLoaderOnState CreateLocationState(string typeName)
	{
		// Type.GetType needs an assembly-qualified name unless the type is in the calling assembly
		// or mscorlib.
		Type type = Type.GetType(typeName);
		if (type == null || !typeof(ILocationLoaderOnState).IsAssignableFrom(type))
		{
			return null;
		}
		return MyRefretion.createInstance(type, null) as ILocationLoaderOnState;
	}

	public void ChangeEnable(bool enabled)
	{
		_isenable = enabled;
		if (hundle != null)
		{
			// Stays hidden while a dialog is active, even when enabled.
			_isvisible = _isenable && !DialogController.IsActiveDialog;
			hundle.SetVisibility(_isvisible);
		}
	}

	private void Enable()
	{
		ChangeEnable(false);
	}

	private void Update()
	{
		// When _isvisible equals IsActiveDialog, the view is out of step: either visible with a
		// dialog open or hidden with none. Visibility is then recomputed.
		if (_isenable && hundle != null && _isvisible == DialogController.IsActiveDialog)
		{
			ChangeEnable(_isenable);
		}
		if (loading)
		{
			hundle.Progress(url);
		}
	}

	private void OnDestroy()
	{
		if ((bool)hundle)
		{
			UnityEngine.Object.Destroy(hundle);
		}
	}

	private void OnDisable()
	{
		ChangeEnable(false);
	}

	public void SetViewSize(Transform baseTransform, Transform screenTransform)
	{
		if ((bool)baseTransform && (bool)screenTransform)
		{
			Bounds baseBounds = NGUIMath.CalculateAbsoluteWidgetBounds(baseTransform);
			Bounds screenBounds = NGUIMath.CalculateAbsoluteWidgetBounds(screenTransform);
			SetViewSize(baseBounds, screenBounds);
		}
	}

	public void SetViewSize(Bounds baseBounds, Bounds screenBounds)
	{
		float d = 0f;
		float d2 = 0f;
		float d3 = 0f;
		float d4 = 0f;
		Camera camera = NGUITools.FindCameraForLayer(base.gameObject.layer);
		Rect rect = camera.rect;
		Vector3 size = screenBounds.size;
		// Dividing by the camera's viewport fraction scales the screen bounds to full-screen size,
		// e.g. a rect width of 0.5 doubles size.x. Setting only the size keeps the bounds' centre.
		size.x *= 1f / rect.width;
		size.y *= 1f / rect.height;
		screenBounds.size = size;
		d = Mathf.Abs(screenBounds.min.x - baseBounds.min.x);
		d2 = Mathf.Abs(screenBounds.max.y - baseBounds.max.y);
		d3 = Mathf.Abs(screenBounds.max.x - baseBounds.max.x);
		d4 = Mathf.Abs(screenBounds.min.y - baseBounds.min.y);
		float num = Screen.width;
		float num2 = Screen.height;
		// Each edge gap becomes pixels through its share of the scaled size. A gap of 0.2 over a
		// size.x of 2 on a 1000 px screen gives a left margin of 100.
		Size.x = (int)(num * (d / size.x));
		Size.y = (int)(num2 * (d2 / size.y));
		Size.z = (int)(num * (d3 / size.x));
		Size.w = (int)(num2 * (d4 / size.y));
	}

	public void LoadURL(string u)
	{
		url = u;
		// Any existing WebViewObject is destroyed before a new one is added. Unity removes it at
		// the end of the frame.
		hundle = base.gameObject.GetComponent<WebViewObject>();
		if (hundle != null)
		{
			UnityEngine.Object.Destroy(hundle);
		}
		hundle = base.gameObject.AddComponent<WebViewObject>();
		hundle.Init(Callback);
		hundle.LoadURL(url);
		loading = true;
		hundle.SetMargins((int)Size.x, (int)Size.y, (int)Size.z, (int)Size.w);
		ChangeEnable(true);
	}

	public static UIUtil_WebView CreateWebView(GameObject gobj, Transform baseTransform, Transform screenTransform)
	{
		UIUtil_WebView uIUtil_WebView = gobj.AddComponent<UIUtil_WebView>();
		// Only computes Size, and the margins take effect when a later call such as LoadURL
		// applies them.
		uIUtil_WebView.SetViewSize(baseTransform, screenTransform);
		return uIUtil_WebView;
	}

	public static string GetURL(string urlID)
	{
		// Any string starting with "http" is returned unchanged. Other IDs are appended to the
		// configured webview base, followed by kpi_platform and time query parameters.
		if (!string.IsNullOrEmpty(urlID) && urlID.StartsWith("http"))
		{
			return urlID;
		}
		string text = $"{LoaderSetting_Method.urltarget_instance.Webview}{LoaderSetting_Method.urltarget_instance.webview_string}{urlID}&kpi_platform={LoaderSetting_Method.getKpiPlatform()}&time={DateTime.Now.ToString(LoaderSetting.instance.Webview_DateFormat)}";
		Debug.Log("GetURL: {0}", text);
		return text;
	}
}
