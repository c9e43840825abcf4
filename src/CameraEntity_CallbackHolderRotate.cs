/*
 * Holds a callback that callbackActionRotate, invoked by name as an iTween oncomplete message,
 * runs once before clearing it and destroying the component.
 */
using UnityEngine;
using System;

public class CameraEntity_CallbackHolderRotate : MonoBehaviour
{
	public Action callback;
	private void callbackActionRotate(){
		if(callback != null){ callback(); }
		callback = null;
		Destroy(this);
	}
}
