/*
 * Holds tuning values for foot-soldier attacks as a serializable ISetting: string-keyed
 * dictionaries of frame numbers for shot, turning-shot and melee move start and end timing, a
 * string-keyed melee move length, and single float factors for step speed, step turn angle and
 * deceleration.
 */
using System;
using System.Collections.Generic;

[Serializable]
/// <summary> 徒歩兵の攻撃に関する各種数値 </summary>
public class AttackSetting : ISetting
{
	/// <summary>弾の発射タイミング</summary>
	public Dictionary<string, int> ShotFrame;

	/// <summary>旋回しながら射撃の発射タイミング</summary>
	public Dictionary<string, int> TurnShotFrame;
	
	/// <summary>近接攻撃の移動開始タイミング</summary>
	public Dictionary<string, int> MeleeMoveStartFrame;
	
	/// <summary>近接攻撃の移動終了タイミング</summary>
	public Dictionary<string, int> MeleeMoveEndFrame;
	
	/// <summary>近接攻撃の移動量</summary>
	public Dictionary<string, float> MelleMoveLength;

	/// <summary>前方ステップの移動速度にかける係数</summary>
	public float SlowlyMoveSpeed;

	/// <summary>前方ステップで方向転換を行う角度</summary>
	public float SlowlyMoveAngle;

	/// <summary>旋回中の減速率</summary>
	public float TurnDeceleration;

	/// <summary>被ダウン中の減速率</summary>
	public float DownDeceleration;
}
