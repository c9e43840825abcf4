/// <summary>
/// チュートリアルUI関連情報. Master table read from Json/LoadJsons_TutorialUISetting.txt.
/// </summary>
public class LoadJsons_TutorialUISetting : ILoadJsonUserDefault<TutorialUISetting>
{
}
