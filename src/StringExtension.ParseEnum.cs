/// <summary>
/// StringExtension's calls that hand on to the program's own classes.
/// </summary>
public static partial class StringExtension
{
	/// <summary>
	/// The enum member named by this string (MyRefretion.parseEnum).
	/// </summary>
	public static T parseEnum<T>(this string self)
	{
		return MyRefretion.parseEnum<T>(self);
	}
}
