using LitJson;

/// <summary>
/// Reply of LoadJsons_CreateAccount.
/// </summary>
public class JsonData_CreateAccount : JsonData
{
}
