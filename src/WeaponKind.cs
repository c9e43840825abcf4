using System;

public enum WeaponKind
{
    /// <summary>
    /// NONE is -1 so that Bullet takes 0 and implicit numbering counts up from there.
    /// </summary>
    NONE = -1,
    Bullet = 0,	// バレットタイプ
    Energy,		    // エナジータイプ
    Melee,			// 近接
    MeleeShield,	// 近接(シールド装甲)
    MeleePull,		// 近接(引き斬り)
    Dash,			// ダッシュ
    Shield,		    // シールド
    ChargedParticle,// 荷電粒子(DTCT)
    MeleeSP,		// 近接(SP)
    Strength_HitPoint,	    // 強化(HitPoint)
    Strength_Energy,	    // 強化(Energy)
    Strength_Defence,	    // 強化(Defence)
    Strength_Speed,		    // 強化(ムーブ系)
    Strength_EnergyRecover,	// 強化(エネルギー回復力)
    Other,                  // その他
    Repair,                 // 修理

    // 追加
    Range,                  // 射程範囲
    ChargedParticle_DTST,   // 荷電粒子(DTST)
    RangeSP,                // 射程範囲(SP)
    MultiBullet,            // マルチバレットタイプ
    MultiEnergy,            // マルチエナジータイプ
    MoveEnergy,             // ムーブエナジータイプ
    MoveShieldEnergy,       // ムーブシールドエナジータイプ
    Mine,                   // 地雷
    ChargedParticle_BDSR,   // 荷電粒子(BDSR)
    Strength_SearchForce,   //一体行動力探査力強化
    Stealth,                // ステルス
    Bullet_GJTO,            // 共闘タイプで使用するダメージランダムなアイテム
    DashRam,				// ダッシュラムアタック
    FixedEnergy,			// 固定位置で撃つことのできるエナジー武器

	/// <summary>
	/// Numbering continues without a reset: Range is 16, MultiEnergyField 30 and MultiMelee 31.
	/// </summary>
	MultiEnergyField,		// エネルギーフィールド
    MultiMelee,		// マルチ近接
}
