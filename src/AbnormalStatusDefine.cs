
/// <summary>
/// Holds status-effect types numbered from 1, with ALL at -1 and NONE at 0.
/// </summary>
public static class AbnormalStatusDefine
{

	public enum eType
	{
		ALL = -1,
	    NONE = 0,
	    FREEZE,
	    SEAL,
	    POISON,
	    CURSE,
	    PARALYSIS,
	    FIRE,
	    AURA_DMG,
	    AURA_ATK,
	    AURA_DEF,
	    AURA_SPD,
	}
}
