// Stand-in for the SimpleJSON parser, which src/ names on a using line only; parsing hands on to LitJson.
using LitJson;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>
		/// The parsed tree, indexed by key or position.
		/// </summary>
		public static JsonData Parse(string json)
		{
			return JsonMapper.ToObject(json);
		}
	}
}
