/// <summary>
/// The movers' names for the ChrDefine.CHRF bits of their player. Each is one of the CHRF values.
/// </summary>
public static class ChrFlagType
{
	public const uint DieAction			= ChrDefine.CHRF.DEAD;
	public const uint InDieAction		= ChrDefine.CHRF.DYING;
	public const uint Stun				= ChrDefine.CHRF.DOWN;
	public const uint IsKnockBackMove	= ChrDefine.CHRF.DOWN;			//ダウンで吹き飛ぶ
	public const uint StatusFreeze		= ChrDefine.CHRF.ACTIONLOCK;
	public const uint StatusConfuse		= ChrDefine.CHRF.EFFECTLOCK;
	public const uint DontDoneMove		= ChrDefine.CHRF.RECOIL;		//反動中は止まる
	public const uint IsDestTarget		= ChrDefine.CHRF.ATTACKING;		//攻撃中は向きだけ変える
	public const uint StatusTaunt		= ChrDefine.CHRF.DASH;			//ダッシュで走る
	public const uint DartSlowlyMove	= ChrDefine.CHRF.SLOHLY_MOVE;
	public const uint IsTurnMotionPlay	= ChrDefine.CHRF.PLAYANIME;		//旋回モーション中
}
