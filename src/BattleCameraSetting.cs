/*
 * Serializable tuning values for the battle camera's wall pass: a global collision switch, a
 * smoothing rate, y and z bounds that are applied relative to the root, and an action buffer size.
 */
using UnityEngine;

[System.Serializable]
public class BattleCameraSetting
{
	public bool USE_CAMERA_COLLIGION = false;
	public bool onwall_y_use_distance;
	public float onwall_distance_y_rate = 2f;
	public float onwall_camera_smooth_rate = 0.8f;
	public float onwall_camera_y_min = 4.5f;
	public float onwall_camera_y_max = 15.0f;
	public float onwall_camera_z_min = -20.0f;
	public float onwall_camera_z_max = -10.0f;
	public int onwall_action_buffer_const = 30;
	public int toMoveStartPoint = 4;
}
