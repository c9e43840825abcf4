using System;
using System.Collections.Generic;

/// <summary>
/// The elements of one content of a configure, in their order.
/// </summary>
[Serializable]
public class UriElements
{
	public List<UriElement> values = new List<UriElement>();

	public int Count()
	{
		return values.Count;
	}
}
