/// <summary>
/// 条件の対象となるキャラの番号. The second part of a roll-setting key; every character without a
/// roll uses the first.
/// </summary>
public enum ConditionCharaType
{
	CHARA1 = 1,
}
