/*
 * Turns NGUI press, click and drag messages into click and long-press delegate lists by timing how
 * long the object is held. The static beforehand limits tracking to one pressed object at a time.
 * The static current exposes the firing instance while its delegates run.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILongPressEvent : MonoBehaviour {

	public static UILongPressEvent current = null;
	public static UILongPressEvent beforehand = null;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public List<EventDelegate> onLongPress = new List<EventDelegate>();
	
	bool _pressed = false;
	bool _longpressed = false;
	float _nowPressTime = 0.0f;
	float _prePressTime = 0.0f;
	float _longPressTime = 0.35f;
	
	#region Unity Message
	void Awake(){
	}
	
	void Start(){
	}
	
	void Update(){
		if(_pressed)
		{
			_nowPressTime += Time.deltaTime;

			// Fires once per press, on the frame the held time first reaches 0.35 seconds. With
			// times 0.30 then 0.36 the check passes; on the next frame the previous time of 0.36
			// fails it.
			if(_prePressTime < _longPressTime && _nowPressTime >= _longPressTime)
			{
				OnLongPress();
			}
			
			_prePressTime = _nowPressTime;
		}
	}
	#endregion

	void OnPress(bool pressed)
	{
		UIEventTrigger.Ngui_Event_Type type = UIEventTrigger.Ngui_Event_Type.UILongPressEvent_OnPress;
		if (!UIEventTrigger.isOk (type)) {
			return;
		}

		// Presses on other objects are ignored while one object holds beforehand, until its
		// release or long press clears it.
		if(beforehand != null && !this.Equals(beforehand) ){
			return;
		}

		_pressed = pressed;
		if(_pressed){
			beforehand = this;

			_longpressed = false;
			_nowPressTime = 0.0f;
			_prePressTime = 0.0f;
		}
		else{
			beforehand = null;
		}
		UIEventTrigger.lastExecute [type] = Time.frameCount;
	}

	void OnClick()
	{
		UIEventTrigger.Ngui_Event_Type type = UIEventTrigger.Ngui_Event_Type.UILongPressEvent_OnClick;
		if (!UIEventTrigger.isOk (type)) {
			return;
		}

		// A click after a long press is dropped; _longpressed stays set until the next press
		// starts.
		if(_longpressed == false){
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
		UIEventTrigger.lastExecute [type] = Time.frameCount;
	}

	void OnLongPress()
	{
		UIEventTrigger.Ngui_Event_Type type = UIEventTrigger.Ngui_Event_Type.UILongPressEvent_OnLongPress;
		if (!UIEventTrigger.isOk (type)) {
			return;
		}

		current = this;
		_longpressed = true;
		EventDelegate.Execute(onLongPress);
		current = null;
		UIEventTrigger.lastExecute [type] = Time.frameCount;

		if(this.Equals(beforehand) ){
			beforehand = null;
		}
	}

	void OnDrag(Vector2 delta)
	{
		UIEventTrigger.Ngui_Event_Type type = UIEventTrigger.Ngui_Event_Type.UILongPressEvent_OnDrag;
		if (!UIEventTrigger.isOk (type)) {
			return;
		}

		// Dragging stops the timer, so a drag cannot turn into a long press.
		_pressed = false;
		UIEventTrigger.lastExecute [type] = Time.frameCount;
	}
}
