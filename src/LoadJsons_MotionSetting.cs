using UnityEngine;

//Default
/// <summary>
/// Jsonを読み込む
/// </summary>
public class LoadJsons_MotionSetting : ILoadJsonUserDefault<MotionSetting>
{
}
