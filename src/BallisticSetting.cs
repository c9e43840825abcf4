using System;

/// <summary>
/// 弾道設定. A weapon names its row by Ballistic; Kind picks the movement class of its bullets.
/// </summary>
[Serializable]
public class BallisticSetting : ISetting
{
	public BallisticKind Kind;		// 弾道の種類
	public float Turning;			// 誘導弾の旋回速度(度/秒)
}
