// Stand-in for the Photon client library: its extension that writes an array for the log.
using System.Linq;

public static class Extensions
{
	/// <summary>
	/// Every element of the array, each written with ToString, between braces.
	/// </summary>
	public static string ToStringFull(this object[] data)
	{
		if (data == null) return "null";
		return "{" + string.Join(", ", data.Select(d => d == null ? "null" : d.ToString())) + "}";
	}
}
