/// <summary>
/// 画面比率ごとのカメラ設定; keyed by the reduced ratio, e.g. "16x9". Master table read from Json/LoadJsons_CameraAspectSetting.txt.
/// </summary>
public class LoadJsons_CameraAspectSetting : ILoadJsonUserDefault<CameraAspectSetting>
{
}
