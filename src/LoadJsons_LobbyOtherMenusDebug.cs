/// <summary>
/// デバッグメニュー一覧. Master table read from Json/LoadJsons_LobbyOtherMenusDebug.txt.
/// </summary>
public class LoadJsons_LobbyOtherMenusDebug : ILoadJsonUserDefault<LobbyOtherMenusDebug>
{
}
