// A small replacement for the NGUI UI library: buttons, button effects, click sounds, event triggers and
// toggles. They react to the messages OnClick, OnPress(bool), OnHover(bool), OnSelect(bool) and
// OnDoubleClick that UICamera.Notify (or any SendMessage) delivers to their object.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Colours the widget of tweenTarget by the button's state.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public float duration = 0.2f;

	protected State mState = State.Normal;
	protected Color mDefaultColor = new Color(1f, 1f, 1f, 1f);
	protected bool mInitDone;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>
	/// The colour of the normal state: the target widget's colour when the button was set up.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone) OnInit();
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone) OnInit();
			mDefaultColor = value;
			if (mState == State.Normal) SetState(State.Normal, true);
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected UIWidget targetWidget
	{
		get { return tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null; }
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = targetWidget;
		if (w != null) mDefaultColor = w.color;
	}

	protected virtual void Awake()
	{
		if (!mInitDone) OnInit();
	}

	protected virtual void Start()
	{
		if (!isEnabled) SetState(State.Disabled, true);
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	/// <summary>
	/// Sets the state and gives the target widget its colour at once (nothing is drawn, so there is
	/// no fade to wait for).
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		UIWidget w = targetWidget;
		if (w == null) return;
		switch (state)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}
}

/// <summary>
/// A button: OnClick runs onClick (with UIButton.current set) while the button is enabled, OnPress(true)
/// runs onPressDown, and each state shows its sprite on the target's UISprite.
/// </summary>
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	string mNormalSprite;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onPressDown = new List<EventDelegate>();

	/// <summary>
	/// The sprite of the normal state: the target sprite's name when the button was set up.
	/// </summary>
	public string normalSprite
	{
		get
		{
			if (!mInitDone) OnInit();
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone) OnInit();
			mNormalSprite = value;
			if (mState == State.Normal) SetSprite(value);
		}
	}

	/// <summary>
	/// Enabled while the component is on and its collider (if it has one) is on. Switching it turns the
	/// collider (or, without one, the component) on or off and shows the normal or disabled state.
	/// </summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
				foreach (UIButton btn in GetComponents<UIButton>())
					btn.SetState(value ? State.Normal : State.Disabled, false);
			}
			else
			{
				enabled = value;
				SetState(value ? State.Normal : State.Disabled, false);
			}
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		UISprite sprite = tweenTarget.GetComponent<UISprite>();
		if (sprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = sprite.spriteName;
	}

	protected override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if (isPressed && isEnabled && current == null)
		{
			current = this;
			EventDelegate.Execute(onPressDown);
			current = null;
		}
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Hover: SetSprite(hoverSprite); break;
			case State.Pressed: SetSprite(pressedSprite); break;
			case State.Disabled: SetSprite(disabledSprite); break;
			default: SetSprite(mNormalSprite); break;
		}
	}

	// A state without a sprite name leaves the sprite as it is.
	void SetSprite(string name)
	{
		if (string.IsNullOrEmpty(name) || tweenTarget == null) return;
		UISprite sprite = tweenTarget.GetComponent<UISprite>();
		if (sprite != null) sprite.spriteName = name;
	}
}

/// <summary>
/// Scales tweenTarget up while hovered or pressed, and back when released.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 mScale;
	bool mInitDone;

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	protected virtual void Start()
	{
		Init();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale).method = UITweener.Method.EaseInOut;
	}

	protected virtual void OnHover(bool isOver)
	{
		if (!enabled) return;
		Init();
		TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale).method = UITweener.Method.EaseInOut;
	}
}

/// <summary>
/// Swaps the target sprite by state: normal, hovered, pressed, or disabled.
/// </summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	/// <summary>
	/// As UIButton.isEnabled: the collider (or, without one, the component) is switched.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetSprite(value ? normalSprite : disabledSprite);
		}
	}

	protected virtual void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled) SetSprite(isOver ? hoverSprite : normalSprite);
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled) SetSprite(isPressed ? pressedSprite : normalSprite);
	}

	void SetSprite(string name)
	{
		if (target != null && !string.IsNullOrEmpty(name)) target.spriteName = name;
	}
}

/// <summary>
/// Plays audioClip through NGUITools.PlaySound when its trigger message arrives.
/// </summary>
public class UIPlaySound : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	protected virtual void OnHover(bool isOver)
	{
		if (trigger == (isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut)) Play();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Play();
	}

	protected virtual void OnClick()
	{
		if (trigger == Trigger.OnClick) Play();
	}

	public void Play()
	{
		if (enabled) NGUITools.PlaySound(audioClip, volume, pitch);
	}
}

/// <summary>
/// Runs a list of delegates for each kind of message its object receives. Each kind runs at most once
/// per frame over all triggers (lastExecute keeps the frame), so one touch that reaches two objects in
/// the same frame acts only once.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
	public enum Ngui_Event_Type
	{
		UIEventTrigger_OnHoverOver,
		UIEventTrigger_OnHoverOut,
		UIEventTrigger_OnPress,
		UIEventTrigger_OnRelease,
		UIEventTrigger_OnSelect,
		UIEventTrigger_OnDeselect,
		UIEventTrigger_OnClick,
		UIEventTrigger_OnDoubleClick,
		UILongPressEvent_OnPress,
		UILongPressEvent_OnClick,
		UILongPressEvent_OnLongPress,
		UILongPressEvent_OnDrag,
	}

	public static UIEventTrigger current;

	/// <summary>
	/// The frame in which each kind of event last ran.
	/// </summary>
	public static Dictionary<Ngui_Event_Type, int> lastExecute = new Dictionary<Ngui_Event_Type, int>();

	/// <summary>
	/// False when an event of this kind has already run in this frame.
	/// </summary>
	public static bool isOk(Ngui_Event_Type type)
	{
		int frame;
		return !lastExecute.TryGetValue(type, out frame) || frame != Time.frameCount;
	}

	public List<EventDelegate> onHoverOver = new List<EventDelegate>();
	public List<EventDelegate> onHoverOut = new List<EventDelegate>();
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onSelect = new List<EventDelegate>();
	public List<EventDelegate> onDeselect = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onDoubleClick = new List<EventDelegate>();

	void Run(List<EventDelegate> list, Ngui_Event_Type type)
	{
		if (current != null || !isOk(type)) return;
		current = this;
		EventDelegate.Execute(list);
		current = null;
		lastExecute[type] = Time.frameCount;
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isOver) Run(onHoverOver, Ngui_Event_Type.UIEventTrigger_OnHoverOver);
		else Run(onHoverOut, Ngui_Event_Type.UIEventTrigger_OnHoverOut);
	}

	protected virtual void OnPress(bool pressed)
	{
		if (pressed) Run(onPress, Ngui_Event_Type.UIEventTrigger_OnPress);
		else Run(onRelease, Ngui_Event_Type.UIEventTrigger_OnRelease);
	}

	protected virtual void OnSelect(bool selected)
	{
		if (selected) Run(onSelect, Ngui_Event_Type.UIEventTrigger_OnSelect);
		else Run(onDeselect, Ngui_Event_Type.UIEventTrigger_OnDeselect);
	}

	protected virtual void OnClick()
	{
		Run(onClick, Ngui_Event_Type.UIEventTrigger_OnClick);
	}

	protected virtual void OnDoubleClick()
	{
		Run(onDoubleClick, Ngui_Event_Type.UIEventTrigger_OnDoubleClick);
	}
}

/// <summary>
/// A check box or, with a group number, a radio button: checking one unchecks the others of its group.
/// A click flips it. onChange runs (with UIToggle.current set) when the state changes, also at Start.
/// </summary>
public class UIToggle : UIWidgetContainer
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	/// <summary>
	/// Before Start this only sets the starting state. A checked radio button cannot be unchecked
	/// directly unless optionCanBeNone.
	/// </summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value, true);
		}
	}

	public void SetVaule(bool state)
	{
		value = state;
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	protected virtual void Start()
	{
		if (mStarted) return;
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive, true);
	}

	protected virtual void OnClick()
	{
		Collider col = GetComponent<Collider>();
		if (enabled && (col == null || col.enabled)) value = !value;
	}

	/// <summary>
	/// Sets the state; with notify, onChange runs if it changed (not while another toggle's onChange runs).
	/// </summary>
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;
		if (group != 0 && state)
		{
			foreach (UIToggle other in list.ToArray())
				if (other != this && other.group == group) other.Set(false, true);
		}
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify && current == null)
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}
}

/// <summary>
/// Follows its toggle: the objects of activate are on while it is checked, those of deactivate while it
/// is not.
/// </summary>
public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();
	public List<GameObject> deactivate = new List<GameObject>();

	protected virtual void Awake()
	{
		UIToggle toggle = GetComponent<UIToggle>();
		if (toggle != null) EventDelegate.Add(toggle.onChange, Toggle);
	}

	public void Toggle()
	{
		if (!enabled) return;
		bool val = UIToggle.current.value;
		foreach (GameObject go in activate)
			if (go != null) NGUITools.SetActive(go, val);
		foreach (GameObject go in deactivate)
			if (go != null) NGUITools.SetActive(go, !val);
	}
}
