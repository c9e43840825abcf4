using LitJson;

/// <summary>
/// LoadJsons_Gachasetting.
/// 
/// Data 基本クラスはLitJsonのJsonDataを使用して各クラス毎に独自に実装したものを使用.
/// </summary>

public class JsonData_Gachasetting : JsonData
{
	/// <summary>
	/// Adds nothing to JsonData. It only gives this loader its own JSON type.
	/// </summary>
	public JsonData_Gachasetting()
	{


	}
}
