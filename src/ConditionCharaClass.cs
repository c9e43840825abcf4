/// <summary>
/// 条件の対象となるキャラの種類. The roll-setting key of a character that has no roll is
/// "{class}_{type}"; players use their roll (0 to 3) and its level there, so these follow the rolls.
/// </summary>
public enum ConditionCharaClass
{
	TELMERIO = 4,	// ゾイド(将)
	SOLDIER,		// 兵士
	BASE,			// 拠点
}
