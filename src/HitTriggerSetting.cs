using System;

/// <summary>
/// 被弾設定. A weapon names its row by HitTrigger; Kind picks what a bullet does when it hits.
/// </summary>
[Serializable]
public class HitTriggerSetting : ISetting
{
	public HitTriggerKind Kind;		// ヒットの種類
	public float HitRange;			// 爆発・範囲攻撃の半径
	public float HitInterval;		// マルチヒットの再ヒット間隔(秒)
}
