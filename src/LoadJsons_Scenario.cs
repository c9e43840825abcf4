/// <summary>
/// シナリオ一覧. Master table read from Json/LoadJsons_Scenario.txt.
/// </summary>
public class LoadJsons_Scenario : ILoadJsonUserDefault<Scenario>
{
}
