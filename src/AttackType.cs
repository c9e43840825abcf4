public enum AttackType
{
	/// <summary>
	/// Starts at 1, so 0 or a default value is neither kind.
	/// </summary>
	Fixed = 1,	//固定値
	Ratio,		//割合値
}
