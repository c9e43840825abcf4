
/// <summary>
/// Volumes restored when sound is switched back on in the settings screen (0 to 1, like the
/// sliders).
/// </summary>
[System.Serializable]
public class InspectorOtherSettings
{
	public float bgm_volume = 1f;
	public float se_volume = 1f;
}
