using System.Collections.Generic;

/// <summary>
/// A named table of texts keyed by number; DataPreproduction is the one kind.
/// </summary>
public abstract class DataAccess
{
	public abstract void setData(Dictionary<int, string> data);

	public abstract Dictionary<int, string> getData();
}
