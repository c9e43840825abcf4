using System.Collections.Generic;

/// <summary>
/// 画面比率ごとのカメラ設定, keyed by the reduced ratio ("16x9"). z_pos places the battle camera,
/// z_pos_lobby the lobby camera when lobby_adjust is set; other_pos holds the cameras placed by
/// name ("minimap" is used when minimap_adjust is set).
/// </summary>
[System.Serializable]
public class CameraAspectSetting : ISetting
{
	public float z_pos;
	public bool lobby_adjust;
	public float z_pos_lobby;
	public bool minimap_adjust;
	public Dictionary<string, CameraAspectPosition> other_pos;
}
