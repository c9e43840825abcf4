using System.Collections.Generic;

/// <summary>
/// エンチャントの効果. One effect of an enchant (MstEnchant.EfficacyList): a status change or an
/// ailment on the targets chosen by TargetKind, working while all its Conditions hold.
/// </summary>
[System.Serializable]
public class EnchantEfficacy
{
	public string Index { get; set; }										// 効果ID
	public EnchantDefine.EfficacyKind EnchantKind { get; set; }				// ステータス変化か状態異常か
	public EnchantDefine.StatusKind StatusKind { get; set; }				// 変化するステータス
	public EnchantDefine.AbnormalityKind Abnormality { get; set; }			// 状態異常の種類
	public EnchantDefine.TargetKind TargetKind { get; set; }				// 対象
	public float Value { get; set; }										// 効果量
	public float LeftTime { get; set; }										// 効果時間(0以下は無期限)
	public float Interval { get; set; }										// 状態異常の発動間隔(0は一度だけ)
	public bool IsOverlap { get; set; }										// 重ねがけできるか
	public string EffectName { get; set; }									// 効果中のパーティクル
	public List<EnchantInvocationConditions> Conditions { get; set; }		// 発動条件
}
