/// <summary>
/// The weapon pads' names for the ChrDefine.CHRF bits of their owner. Each is one of the CHRF
/// values.
/// </summary>
public static class CharacterFlag
{
	public const uint STAN				= ChrDefine.CHRF.DOWN;			//スタン
	public const uint GROGGY			= ChrDefine.CHRF.DAMEGE;
	public const uint CANT_MOVE			= ChrDefine.CHRF.RECOIL;
	public const uint CANT_ATTACK		= ChrDefine.CHRF.DEBUG_NOTATTACK;	//攻撃禁止
	public const uint DISORDER			= ChrDefine.CHRF.EFFECTLOCK;
	public const uint WEAKEN			= ChrDefine.CHRF.DYING;			//衰弱
	public const uint BAD_MOVE_BOTTOM	= ChrDefine.CHRF.DOWN;
	public const uint BAD_LANDING		= ChrDefine.CHRF.DEAD;
	public const uint BULLET_SUPPLY		= ChrDefine.CHRF.INSIDE;		//拠点で弾数補給
}
