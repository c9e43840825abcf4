/*
 * Sets a child camera's clip planes once, then each late frame copies this object's local z scale
 * into its field of view.
 */
using UnityEngine;

public class BRINENEX_MayaCameraConverter : MonoBehaviour {
	
	private Camera _camera;
	
	void Awake() {
		_camera = GetComponentInChildren<Camera>();
		_camera.nearClipPlane = 0.1f;
		_camera.farClipPlane = 2000f;
	}
	
	void LateUpdate() {
		_camera.fieldOfView = transform.localScale.z;
	}
}
