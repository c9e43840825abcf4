// Stand-in for the fastJSON serializer, which src/ names on a using line only; the work hands on to LitJson.
using LitJson;

namespace fastJSON
{
	public static class JSON
	{
		public static string ToJSON(object obj)
		{
			return JsonMapper.ToJson(obj);
		}

		public static T ToObject<T>(string json)
		{
			return JsonMapper.ToObject<T>(json);
		}
	}
}
