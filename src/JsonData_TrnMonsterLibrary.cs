using LitJson;

/// <summary>
/// Reply of LoadJsons_TrnMonsterLibrary.
/// </summary>
public class JsonData_TrnMonsterLibrary : JsonData
{
}
