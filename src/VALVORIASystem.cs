/*
 * After the base post-action, the parent transform's GameObject is marked DontDestroyOnLoad so
 * Unity keeps it across scene loads.
 */
using System;
using UnityEngine;

using UnityExtends;
public class VALVORIASystem : VALVORIADefault
{
	public VALVORIASystem ()
	{

	}
	public override void PostAction ()
	{
		base.PostAction ();
		Debug.Log ("DontDestroyOnLoad : {0}", parent_transform.gameObject);
		UnityEngine.Object.DontDestroyOnLoad (parent_transform.gameObject);
	}
}
