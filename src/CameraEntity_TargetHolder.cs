using UnityEngine;

/// <summary>
/// カメラの対象. target is the object the camera's root follows, focus the one it looks at (null
/// to keep the stored look point).
/// </summary>
public class CameraEntity_TargetHolder
{
	public GameObject target;
	public GameObject focus;
}
