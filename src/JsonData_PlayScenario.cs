using LitJson;

/// <summary>
/// Reply of LoadJsons_PlayScenario.
/// </summary>
public class JsonData_PlayScenario : JsonData
{
}
