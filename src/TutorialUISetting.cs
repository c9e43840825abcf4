using System;

/// <summary>
/// チュートリアルUIの配置. Keyed "objectName_aspectIndex"; scale and position are three
/// comma-separated floats each.
/// </summary>
[Serializable]
public class TutorialUISetting : ISetting
{
	public string scale;
	public string position;
}
