/// <summary>
/// GeneralCore's names for the ChrDefine.CHRF bits of a general. Each is one of the CHRF values.
/// </summary>
public static class Flags
{
	public const uint ReturnFlag		= ChrDefine.CHRF.WITHDRAWAL;	//帰還
	public const uint ChaseFlag			= ChrDefine.CHRF.CHASE;			//追撃
	public const uint SiegeFlag			= ChrDefine.CHRF.SIEGE;			//攻城
	public const uint BattleFlag		= ChrDefine.CHRF.ADJUST;		//交戦位置へ移動
	public const uint AttackFlag		= ChrDefine.CHRF.ATTACKING;		//攻撃中
	public const uint BreakFlag			= ChrDefine.CHRF.DOWN;			//ブレイク(ダウン)中
	public const uint BreakAttackFlag	= ChrDefine.CHRF.INIT;
	public const uint DestroyFlag		= ChrDefine.CHRF.DYING;			//死亡処理中
	public const uint DeathFlag			= ChrDefine.CHRF.DEAD;			//破壊済み
}
