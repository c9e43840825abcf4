/// <summary>
/// The weapons' names for the ChrDefine.CHRF bits of their owner. Each is one of the CHRF values.
/// </summary>
public static class ChrFlag
{
	public const uint Fighting		= ChrDefine.CHRF.ATTACKING;		//武器使用中
	public const uint Skidding		= ChrDefine.CHRF.DASH;			//移動しながら撃っている
	public const uint Cloaking		= ChrDefine.CHRF.SUPER_ARMOR;	//シールド展開中
	public const uint Blow			= ChrDefine.CHRF.DOWN;			//吹き飛び
	public const uint Stiffness		= ChrDefine.CHRF.DAMEGE;		//硬直
	public const uint RCToppled		= ChrDefine.CHRF.DYING;			//撃墜
	/// <summary>
	/// Set while the moving weapon is not running: energy recovers then.
	/// </summary>
	public const uint WalkLock		= ChrDefine.CHRF.ENRECOVERY;
}
