// Stand-in for the fastJSON serializer, which src/ names on a using line only.

namespace fastJSON
{
	public static class JSON
	{
	}
}
