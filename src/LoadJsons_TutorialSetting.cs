/// <summary>
/// チュートリアルシーケンス制御. Master table read from Json/LoadJsons_TutorialSetting.txt.
/// </summary>
public class LoadJsons_TutorialSetting : ILoadJsonUserDefault<TutorialSetting>
{
}
