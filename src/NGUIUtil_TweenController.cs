using UnityEngine;

/// <summary>
/// Starts the show and hide tweens of panels and the camera moves. A tween moves, turns and scales
/// its target with iTween and fades its alpha target, all over the same time; when the move ends,
/// the named callback is sent to the target.
/// </summary>
public static class NGUIUtil_TweenController
{
	/// <summary>
	/// One tween: target and its end position, rotation and scale (local or world), the object
	/// whose alpha fades (none when null), the time and the ease of the move/turn (0) and of the
	/// scale (1). The alpha fades linearly.
	/// </summary>
	public class Setting
	{
		public GameObject target;
		public GameObject alpha_target;
		public float time;
		public Vector3 pos;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = Vector3.one;
		public float alpha = 1f;
		public bool localposition = true;
		public iTween.EaseType[] easetypes = new iTween.EaseType[] { iTween.EaseType.linear, iTween.EaseType.linear, iTween.EaseType.linear };
	}

	/// <summary>
	/// Tweens setting.target to its place; callback (a method name, none when empty) is sent to the
	/// target when the move ends.
	/// </summary>
	public static void Begin(Setting setting, string callback)
	{
		iTween.MoveTo(setting.target, Args(setting, 0, callback, "position", setting.pos));
		iTween.RotateTo(setting.target, Args(setting, 0, null, "rotation", setting.rotation.eulerAngles));
		iTween.ScaleTo(setting.target, Args(setting, 1, null, "scale", setting.scale));
		if (setting.alpha_target != null)
		{
			BeginTween(setting.alpha_target, setting.time, setting.alpha);
		}
	}

	/// <summary>
	/// Shakes setting.target once by setting.pos: out over the first half of the time and back over
	/// the second. callback is sent to the target when it is back.
	/// </summary>
	public static void BeginShake(Setting setting, string callback)
	{
		float half = setting.time * 0.5f;
		iTween.MoveAdd(setting.target, iTween.Hash("amount", setting.pos, "time", half, "easetype", setting.easetypes[0]));
		var back = iTween.Hash("amount", -setting.pos, "time", half, "delay", half, "easetype", setting.easetypes[0]);
		if (!string.IsNullOrEmpty(callback))
		{
			back.Add("oncomplete", callback);
			back.Add("oncompletetarget", setting.target);
		}
		iTween.MoveAdd(setting.target, back);
	}

	/// <summary>
	/// Fades the alpha of go (a panel or widget) to alpha over time.
	/// </summary>
	public static void BeginTween(GameObject go, float time, float alpha)
	{
		TweenAlpha.Begin(go, time, alpha);
	}

	static System.Collections.Hashtable Args(Setting setting, int ease, string callback, string key, Vector3 value)
	{
		var args = iTween.Hash(key, value, "time", setting.time, "easetype", setting.easetypes[ease], "islocal", setting.localposition);
		if (!string.IsNullOrEmpty(callback))
		{
			args.Add("oncomplete", callback);
			args.Add("oncompletetarget", setting.target);
		}
		return args;
	}
}
