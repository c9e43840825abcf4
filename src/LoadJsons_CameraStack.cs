/// <summary>
/// バトル用カメラ位置情報. Master table read from Json/LoadJsons_CameraStack.txt.
/// </summary>
public class LoadJsons_CameraStack : ILoadJsonUserDefault<CameraStack>
{
}
