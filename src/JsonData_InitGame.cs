using LitJson;

/// <summary>
/// Reply of LoadJsons_InitGame.
/// </summary>
public class JsonData_InitGame : JsonData
{
}
