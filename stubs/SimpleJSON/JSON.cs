// Stand-in for the SimpleJSON parser, which src/ names on a using line only.

namespace SimpleJSON
{
	public static class JSON
	{
	}
}
