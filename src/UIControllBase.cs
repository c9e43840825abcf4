/*
 * Base class for UI scripts. On Awake it indexes every child widget and widget container by object
 * name, then routes Unity's Awake, Start, Update and OnDestroy calls to virtual hooks that
 * subclasses override. Lookups go through those indexes or through child searches. Static helpers
 * reparent objects while keeping their local transform values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIControllBase : MonoBehaviour {
	protected UIWidget[] _widgetArr = null;
	protected Dictionary<string, UIWidget> _widget = null;
	
	protected UIWidgetContainer[] _widgetContainerArr = null;
	protected Dictionary<string, UIWidgetContainer> _widgetContainer = null;
	
	#region Interface
	protected virtual void awakeControll(){}
	protected virtual void startControll(){}
	protected virtual void updateControll(){}
	protected virtual void destroyControll(){}
	#endregion
	
	/// <summary>
	/// Returns null when the index is not built yet, when the name is absent, or when the stored
	/// widget is not of type T.
	/// </summary>
	protected T getWidget<T>(string name) where T:UIWidget{
		T ret = default(T);
		if (_widget == null){
			return ret;
		}
		if (_widget.ContainsKey(name)){
			ret = _widget[name] as T;
		}
		return ret;
	}
	
	protected Transform getWidgetTransform<T>(string name) where T:UIWidget{
		T ret = getWidget<T>(name);
		if (ret != null){
			return ret.gameObject.transform;
		}
		return null;
	}
	
	protected T getWidgetContainer<T>(string name) where T:UIWidgetContainer{
		T ret = default(T);
		if (_widgetContainer.ContainsKey(name)){
			ret = _widgetContainer[name] as T;
		}
		return ret;
	}
	
	protected Transform getWidgetContainerTransform<T>(string name) where T:UIWidgetContainer{
		T ret = getWidgetContainer<T>(name);
		if (ret != null){
			return ret.gameObject.transform;
		}
		return null;
	}

	/// <summary>
	/// The path is resolved relative to this transform. Null comes back if no object is there or it
	/// has no T component.
	/// </summary>
	protected T findObject<T>(string path) where T:Component
	{
		Transform t = transform.Find(path);
		T obj = default(T);
		if(t != null)
		{
			obj = t.gameObject.GetComponent<T>();
		}
		return obj;
	}
	
	/// <summary>
	/// Searches inactive children too and returns the first match by object name, or null.
	/// </summary>
	protected T findMonoBehaviour<T>(string name) where T : MonoBehaviour{
		T[] allObj = GetComponentsInChildren<T>(true);
		return Array.Find<T>(allObj, obj => obj.name == name);
	}


	protected T findMonoBehaviour<T>(GameObject gobj, string name) where T : MonoBehaviour{
		T[] allObj = gobj.GetComponentsInChildren<T>(true);
		return Array.Find<T>(allObj, obj => obj.name == name);
	}
	
	/// <summary>
	/// Unlike findMonoBehaviour, this search skips inactive children.
	/// </summary>
	protected Transform findTransform(string name){
		Transform[] arr = GetComponentsInChildren<Transform>();
		return Array.Find<Transform>(arr, obj => obj.name == name);
	}
	
	protected void initializeWidget()
	{
		_widgetArr = this.gameObject.GetComponentsInChildren<UIWidget>(true);
		// Clearing before refilling lets this run again after the hierarchy changes. When names
		// repeat, the first widget found keeps the name, and later ones are reachable only through
		// _widgetArr.
		_widget.Clear();
		foreach (UIWidget wid in _widgetArr)
		{
			if (_widget.ContainsKey (wid.name)) {
				continue;
			}
			_widget.Add(wid.name, wid);
		}
	}
	
	protected void initializeWidgetContainer()
	{
		_widgetContainerArr = this.gameObject.GetComponentsInChildren<UIWidgetContainer>(true);
		_widgetContainer.Clear();
		foreach (UIWidgetContainer obj in _widgetContainerArr)
		{
			if (_widgetContainer.ContainsKey (obj.name)) {
				continue;
			}
			_widgetContainer.Add(obj.name, obj);
		}
	}
	
	/// <summary>
	/// Both dictionaries are created before filling, because the initialize methods call Clear on
	/// them and would throw on null.
	/// </summary>
	protected virtual void InitializeObject(){
		_widget = new Dictionary<string, UIWidget>();
		_widgetContainer = new Dictionary<string, UIWidgetContainer>();
		initializeWidget();
		initializeWidgetContainer();
	}
	
	/// <summary>
	/// The child keeps the same local position, scale and rotation numbers under the new parent.
	/// Nothing happens if either object is null or destroyed.
	/// </summary>
	protected static void SetParent(GameObject gobj, GameObject parent)
	{
		if (parent && gobj) {
			Vector3 pos = gobj.transform.localPosition;
			Vector3 scl = gobj.transform.localScale;
			Quaternion qua = gobj.transform.localRotation;
			
			gobj.transform.parent = parent.transform;
			gobj.transform.localPosition = pos;
			gobj.transform.localScale = scl;
			gobj.transform.localRotation = qua;
		}
	}

	protected static void SetParent(GameObject gobj, Transform parent)
	{
		if (parent && gobj) {
			Vector3 pos = gobj.transform.localPosition;
			Vector3 scl = gobj.transform.localScale;
			Quaternion qua = gobj.transform.localRotation;
			
			gobj.transform.parent = parent;
			gobj.transform.localPosition = pos;
			gobj.transform.localScale = scl;
			gobj.transform.localRotation = qua;
		}
	}

	protected UIEventTrigger AddEventTrigger(GameObject btn_gobj, MonoBehaviour target, string methodName, string trigger = "onClick"){
		return LPDNGUI.AddEventTrigger(btn_gobj, target, methodName, trigger);
	}

	// ボタンのオン・オフを行う
	protected void SetButtonEnable(GameObject btn_gobj, bool flag)
	{
		// Each UIButton is set to the opposite value first, so the final assignment of flag always
		// differs from the value before it.
		UIButton[] btns = btn_gobj.GetComponents<UIButton>();
		Array.ForEach(btns, obj => {
			obj.isEnabled = !flag;
			obj.isEnabled = flag;
		});
	}

	//SpriteのButton動作のSetting
	protected void SetButtonSetting(UISprite sprite)
	{
		if (sprite == null) {
			return;
		}

		// Every button whose tween target is this sprite's object gets the sprite's current name
		// as its normal sprite. This relies on _widgetContainerArr having been filled by
		// InitializeObject.
		foreach (UIWidgetContainer obj in _widgetContainerArr)
		{
			if(obj is UIButton)
			{
				UIButton button = obj as UIButton;
				if(button.tweenTarget == sprite.gameObject)
				{
					button.normalSprite = sprite.spriteName;
				}
			}
		}
	}
	#region Unity Message
	void Awake(){
		InitializeObject();
		awakeControll();
	}
	void Start(){
		startControll();
	}
	void Update(){
		updateControll();
	}
	
	void OnDestroy(){
		destroyControll();
	}
	#endregion
}
