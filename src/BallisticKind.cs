/// <summary>
/// Seven kinds take values 0 to 6; Undefine is declared last but fixed at -1.
/// </summary>
public enum BallisticKind
{
	Straight = 0,
	LockOn,
	Fixity,
	Launch,
	Breath,
	Variable,
	Put,
	Undefine = -1,	// 未設定
}
