/// <summary>
/// Helpers called on strings: "{0}_{1}".Replacement(a, b), name.IsNullOrEmpty().
/// </summary>
public static partial class StringExtension
{
	/// <summary>
	/// string.Format with this string as the format.
	/// </summary>
	public static string Replacement(this string format, params object[] args)
	{
		return string.Format(format, args);
	}

	public static bool IsNullOrEmpty(this string self)
	{
		return string.IsNullOrEmpty(self);
	}
}
