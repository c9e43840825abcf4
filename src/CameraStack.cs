using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カメラワーク. One named camera sequence: the settings queued in order when it is requested.
/// targets is the request's telegram, set each time the stack is queued.
/// </summary>
[Serializable]
public class CameraStack : ISetting
{
	public List<CameraSetting> data;

	[NonSerialized]
	public CameraEntity_TargetTelegram targets;

	/// <summary>
	/// The object the request registered for t, or null.
	/// </summary>
	public GameObject getTargetFromEntry(CameraEntity_TargetTelegram.tgt t)
	{
		return targets.List.ContainsKey(t) ? targets.List[t] : null;
	}
}
