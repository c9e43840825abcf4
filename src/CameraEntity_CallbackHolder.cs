/*
 * Runs a stored callback once the object it sits on has no iTween left, checking once per frame.
 * The callback is then cleared and the component destroys itself, so the callback fires at most
 * once.
 */
using UnityEngine;
using System.Collections;
using System;

public class CameraEntity_CallbackHolder : MonoBehaviour
{
	public Vector3 startPosition;
	public Vector3 toPosition;
	public Action callback;
	private void callbackAction(){
		if(callback != null){ callback(); }
		callback = null;
		Destroy(this);
	}
	private void Start () {
		StartCoroutine("checkAlive");
	}
	
	
	private IEnumerator checkAlive () {
		while(true){
			if(GetComponent<iTween>() == null){
				callbackAction();
				yield break;
			}
			yield return true;
		}
	}
}
