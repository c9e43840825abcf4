/// <summary>
/// PlayerCore's names for the ChrDefine.CHRF bits of a player. Each is one of the CHRF values.
/// </summary>
public static class CHR_FLAG
{
	public const uint DEATH				= ChrDefine.CHRF.DEAD;				//死亡
	public const uint INVINCIBLE		= ChrDefine.CHRF.INVINCIBLE;		//無敵
	public const uint SUPER_ARMOR		= ChrDefine.CHRF.SUPER_ARMOR;		//スーパーアーマ(ダウンしない)
	public const uint CANTAKE_DAMAGE	= ChrDefine.CHRF.DEBUG_NOTDAMEGE;	//ダメージを受けない(ダウンしない)
	public const uint RESPAWN			= ChrDefine.CHRF.WITHDRAWAL;		//リスポーン待ち
	public const uint SHADOW_STOP		= ChrDefine.CHRF.WITHDRAWAL;		//戦場にいない(残像を出さない)
	public const uint BASEMASTOR		= ChrDefine.CHRF.INSIDE;			//拠点にいる(HP回復)
	public const uint PULL_MOVE			= ChrDefine.CHRF.EFFECTLOCK;		//引き寄せられている
	public const uint MAP_PAUSE_LAYOUT	= ChrDefine.CHRF.ACTIONLOCK;
	public const uint CONDITION			= ChrDefine.CHRF.DOWN;
	public const uint PLAYABLE_STOP		= ChrDefine.CHRF.DAMEGE;
	public const uint FULL_BURST		= ChrDefine.CHRF.FULLBURST_NOT_USE;	//フルバースト使用済み
	public const uint FULL_BURST_SYNC	= ChrDefine.CHRF.WEAPON_LEVEL_UP;	//受信したフルバースト中(記録のみ)
	public const uint PARTICLE_LIMIT	= ChrDefine.CHRF.DEBUG_NOTSOLIDER;
	/// <summary>
	/// Set last in PlayerCore.Initialize, after the base has set INIT: the player's energy starts
	/// to recover. Duration weapons clear it while they run.
	/// </summary>
	public const uint IS_INITIALIZE		= ChrDefine.CHRF.ENRECOVERY;
}
