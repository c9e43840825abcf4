using System;

/// <summary>
/// 武器適正. A weapon's ProperId lists these rows; a row applies to one role and scales the
/// weapon's attack on one kind of target.
/// </summary>
[Serializable]
public class WeaponProper : ISetting
{
	public int roll;			// 対象ロール(ChrDefine.ChrRoll)
	public int target;			// 対象(0:ユニット, 1:ゾイド, 2:駐屯基地)
	public float properRatio;	// 適正比率
}
