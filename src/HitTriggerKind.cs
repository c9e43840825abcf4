using System;

public enum HitTriggerKind
{
	/// <summary>
	/// Single is 0, so an unset value means a single hit.
	/// </summary>
	Single = 0,	// シングル
	Multi,		// マルチ
	Field,		// フィールド(ビームみたいな)
	Bomb,		// 爆弾系
	Mine,		// 地雷系
}
