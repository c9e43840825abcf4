/*
 * Loads sound settings and calls the write-only OnFinish callback after the base OnLoad finishes.
 */
using UnityEngine;
using LitJson;
using System;

public class LoadJsons_SoundSetting : ILoadJsonUserDefault<SoundSetting>
{
	private Action mOnFinish;
	
	public Action OnFinish {
		set {
			mOnFinish = value;
		}
	}
	
	public override void OnLoad ()
	{
		base.OnLoad ();
		if (mOnFinish != null) {
			mOnFinish.Invoke ();
		}
	}
}
