using LitJson;

/// <summary>
/// Reply of LoadJsons_GetResourceDownloadSignedUrl.
/// </summary>
public class JsonData_GetResourceDownloadSignedUrl : JsonData
{
}
