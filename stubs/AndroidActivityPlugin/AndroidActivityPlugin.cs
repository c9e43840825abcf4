// Stand-in for the Android activity plugin's namespace (AndroidActivityPlugin), which src/ names on
// a using line only.

namespace AndroidActivityPlugin
{
	/// <summary>
	/// Declares no members.
	/// </summary>
	public class ActivityPlugin
	{
	}
}
