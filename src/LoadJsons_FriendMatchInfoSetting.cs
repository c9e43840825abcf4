/// <summary>
/// フレンドマッチの問い合わせ間隔. Master table read from Json/LoadJsons_FriendMatchInfoSetting.txt.
/// </summary>
public class LoadJsons_FriendMatchInfoSetting : ILoadJsonUserDefault<FriendMatchInfoSetting>
{
}
