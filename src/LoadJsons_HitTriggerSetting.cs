/// <summary>
/// アタックのHitトリガー情報. Master table read from Json/LoadJsons_HitTriggerSetting.txt.
/// </summary>
public class LoadJsons_HitTriggerSetting : ILoadJsonUserDefault<HitTriggerSetting>
{
}
