/// <summary>
/// エンチャントの発動条件. Value holds the condition's argument: the character ids for Telmerio
/// (comma separated), seconds for the time conditions, a percentage of max HP for HitPoint.
/// </summary>
[System.Serializable]
public class EnchantInvocationConditions
{
	public EnchantDefine.InvocationConditions Conditions { get; set; }
	public string Value { get; set; }

	public string[] GetValues()
	{
		return Value.Split(',');
	}

	public int GetIntValue()
	{
		return int.Parse(Value);
	}
}
