/*
 * Calls a stored callback when any collider under this object is clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class UITouchResponse : UIControllBase
{	
	private System.Action onTouch = null;
	private System.Action<object> onTouchWithParam = null;
	private object ParamForAction = null;

	#region Public Method
	public void SetView(bool flag)
	{
		NGUITools.SetActive (gameObject, flag);
	}
	
	public void SetTouchAction(System.Action action){
		onTouch = action;
	}
	
	public void SetTouchActionWithParam(System.Action<object> action, object param)
	{
		onTouchWithParam = action;
		ParamForAction = param;
	}
	
	public object GetTouchActionWithParam(){
		return ParamForAction;
	}

	#endregion
	void OnTouch(){
		// The parameter callback runs only when a non-null parameter is stored; otherwise the
		// plain callback runs. Nothing happens if neither is set.
		if (onTouchWithParam != null && ParamForAction != null) {
				onTouchWithParam (ParamForAction);
			} else if (onTouch != null) {
				onTouch ();
			}
	}

	#region Unity Message
	protected override void awakeControll (){
		// Inactive children are included, so colliders activated later also trigger OnTouch.
		List<BoxCollider> colliders = gameObject.GetComponentsInChildren<BoxCollider>(true).ToList();

		colliders.ForEach(c => AddEventTrigger(c.gameObject, this, "OnTouch", "onClick"));
	}
	protected override void startControll (){
	}
	protected override void updateControll (){
	}
	
	protected override void destroyControll (){
	}
	#endregion
}
