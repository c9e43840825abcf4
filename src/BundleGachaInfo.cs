using System;

/// <summary>
/// One gacha draw of a set, as the set detail lists it.
/// </summary>
[Serializable]
public class BundleGachaInfo
{
	public string name;
}
