/// <summary>
/// シナリオ再生の結果. fileName is the story sequence to play.
/// </summary>
[System.Serializable]
public class PlayScenarioResult : ISetting
{
	public string fileName;
}
