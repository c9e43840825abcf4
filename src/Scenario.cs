using System;

/// <summary>
/// One story scenario from the scenario master, keyed by its id.
/// </summary>
[Serializable]
public class Scenario : ISetting
{
	public string title { get; set; }
}
