/// <summary>
/// チュートリアル関連のクエスト情報. Master table read from Json/LoadJsons_TutorialQuestSetting.txt.
/// </summary>
public class LoadJsons_TutorialQuestSetting : ILoadJsonUserDefault<TutorialQuestSetting>
{
}
