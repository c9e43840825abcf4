using System;

/// <summary>
/// Base of every row read from a json table. index is the row's key in the loader's table; a row
/// that arrives without one is keyed by its position.
/// </summary>
[Serializable]
public class ISetting
{
	public string index;
}
