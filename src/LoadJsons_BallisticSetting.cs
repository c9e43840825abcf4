/// <summary>
/// 弾道情報. Master table read from Json/LoadJsons_BallisticSetting.txt.
/// </summary>
public class LoadJsons_BallisticSetting : ILoadJsonUserDefault<BallisticSetting>
{
}
