using UnityEngine;

/// <summary>
/// 画面比率ごとのカメラ位置. FieldOfView of 0 or less keeps the camera's own.
/// </summary>
[System.Serializable]
public class CameraAspectPosition
{
	public Vector2 Position;
	public Vector2 Position_Drag;
	public float FieldOfView;
}
