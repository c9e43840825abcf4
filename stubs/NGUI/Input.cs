// A small replacement for the NGUI UI library: UICamera (the event side of a UI camera), text inputs,
// sliders, scroll bars and popup lists. There is no input device: events come only from code or a test
// (UICamera.Notify, or setting the controls' values).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a camera as one that UI events go through, and keeps the state of the event being handled.
/// </summary>
public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>
	/// One touch (or the mouse): where it is and what it is over.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	/// <summary>
	/// The enabled UI cameras, in the order they were enabled.
	/// </summary>
	public static List<UICamera> list = new List<UICamera>();

	public static Camera currentCamera;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;

	static Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	public bool allowMultiTouch = true;

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	public static UICamera first
	{
		get { return list.Count > 0 ? list[0] : null; }
	}

	/// <summary>
	/// The first UI camera that is enabled and active.
	/// </summary>
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
				if (cam.enabled && NGUITools.GetActive(cam.gameObject)) return cam;
			return null;
		}
	}

	public static Camera mainCamera
	{
		get
		{
			UICamera handler = eventHandler;
			return handler != null ? handler.cachedCamera : null;
		}
	}

	/// <summary>
	/// The touch with this id; createIfMissing makes it when there is none yet, otherwise null.
	/// </summary>
	public static MouseOrTouch GetTouch(int id, bool createIfMissing = false)
	{
		MouseOrTouch touch;
		if (!mTouches.TryGetValue(id, out touch) && createIfMissing)
		{
			touch = new MouseOrTouch();
			mTouches.Add(id, touch);
		}
		return touch;
	}

	/// <summary>
	/// Sends the event message (OnClick, OnPress, OnHover, OnSelect, OnDrag...) to the object when it is
	/// active.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	// Between events the current camera is the one that events go through.
	protected virtual void Update()
	{
		if (currentCamera == null && this == eventHandler) currentCamera = cachedCamera;
	}
}

/// <summary>
/// A text field. value is checked against validation and characterLimit and shown on its label;
/// onChange runs when it changes, onSubmit when Submit is called (UIInput.current is set meanwhile).
/// </summary>
public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
	}

	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;
	public Validation validation = Validation.None;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string val = Validate(value ?? "");
			if (val == mValue) return;
			mValue = val;
			if (label == null) label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = mValue;
			if (current == null)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	/// <summary>
	/// The text with the characters that validation does not allow left out, cut to characterLimit.
	/// </summary>
	public string Validate(string val)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (char ch in val)
		{
			if (characterLimit > 0 && sb.Length >= characterLimit) break;
			bool ok;
			switch (validation)
			{
				case Validation.Integer:
					ok = char.IsDigit(ch) || (ch == '-' && sb.Length == 0);
					break;
				case Validation.Float:
					ok = char.IsDigit(ch) || (ch == '-' && sb.Length == 0) || (ch == '.' && sb.ToString().IndexOf('.') < 0);
					break;
				case Validation.Alphanumeric:
					ok = (ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9');
					break;
				default:
					ok = true;
					break;
			}
			if (ok) sb.Append(ch);
		}
		return sb.ToString();
	}

	public void Submit()
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}
}

/// <summary>
/// A value from 0 to 1; onChange runs (with UIProgressBar.current set) when it changes.
/// </summary>
public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			Changed();
		}
	}

	/// <summary>
	/// The alpha of the bar's widgets (the first one reports it).
	/// </summary>
	public float alpha
	{
		get
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			return w != null ? w.alpha : 1f;
		}
		set
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
				w.alpha = value;
		}
	}

	protected virtual void Start()
	{
		OnStart();
	}

	// The bar's set-up step, also sent to it as a message; there are no drag handles to hook up here.
	protected virtual void OnStart()
	{
	}

	protected void Changed()
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}

public class UISlider : UIProgressBar
{
}

/// <summary>
/// A scroll bar: value is where the view is, barSize how much of the content it shows.
/// </summary>
public class UIScrollBar : UIProgressBar
{
	float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mSize == val) return;
			mSize = val;
			Changed();
		}
	}
}

/// <summary>
/// Colours the sprite by the slider's value, blending along colors (first at 0, last at 1).
/// </summary>
public class UISliderColors : MonoBehaviour
{
	public UISprite sprite;
	public Color[] colors = new Color[] { new Color(1f, 0f, 0f, 1f), new Color(1f, 1f, 0f, 1f), new Color(0f, 1f, 0f, 1f) };

	protected virtual void Update()
	{
		UIProgressBar bar = GetComponent<UIProgressBar>();
		if (sprite == null || bar == null || colors.Length == 0) return;
		float val = bar.value * (colors.Length - 1);
		int i = Mathf.FloorToInt(val);
		if (i >= colors.Length - 1) sprite.color = colors[colors.Length - 1];
		else sprite.color = Color.Lerp(colors[i], colors[i + 1], val - i);
	}
}

/// <summary>
/// A choice among items; onChange runs (with UIPopupList.current set) when value changes.
/// </summary>
public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (mSelectedItem == null || current != null) return;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}
