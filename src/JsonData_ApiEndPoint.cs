using LitJson;

/// <summary>
/// Reply of LoadJsons_ApiEndPoint.
/// </summary>
public class JsonData_ApiEndPoint : JsonData
{
}
