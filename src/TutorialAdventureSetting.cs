using System;

/// <summary>
/// チュートリアル冒険の設定. Keyed by the training id: the story sequence played for it.
/// </summary>
[Serializable]
public class TutorialAdventureSetting : ISetting
{
	public string sequenceId;
}
