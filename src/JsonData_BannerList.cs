using LitJson;

/// <summary>
/// LoadJsons_BannerList.
/// 
/// Data 基本クラスはLitJsonのJsonDataを使用して各クラス毎に独自に実装したものを使用.
/// </summary>

public class JsonData_BannerList : JsonData
{
	/// <summary>
	/// Adds nothing to JsonData. It only gives this loader its own JSON type.
	/// </summary>
	public JsonData_BannerList()
	{


	}
}
