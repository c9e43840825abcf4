using System;

/// <summary>
/// One item of a set. category: 1 machine, 2 skin, 3 part, 5 spirit, 4, 6 and 7 items. name, when
/// given, is shown instead of the master name.
/// </summary>
[Serializable]
public class BundleItemInfo
{
	public int category;
	public int itemId;
	public int count;
	public string name;
}
