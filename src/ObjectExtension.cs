using System;

/// <summary>
/// Helpers called on any value.
/// </summary>
public static class ObjectExtension
{
	/// <summary>
	/// Tests this value with predicate: parameters.Is(x => x.Length == 1).
	/// </summary>
	public static bool Is<T>(this T self, Func<T, bool> predicate)
	{
		return predicate(self);
	}
}
