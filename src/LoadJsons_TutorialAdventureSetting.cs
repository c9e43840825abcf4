/// <summary>
/// チュートリアル冒険の設定. Master table read from Json/LoadJsons_TutorialAdventureSetting.txt.
/// </summary>
public class LoadJsons_TutorialAdventureSetting : ILoadJsonUserDefault<TutorialAdventureSetting>
{
}
