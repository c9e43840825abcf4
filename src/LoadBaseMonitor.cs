using System.Collections.Generic;

/// <summary>
/// Holds LoadBase's current loading entries, which the download monitor lists on screen.
/// </summary>
public class LoadBaseMonitor
{
	static LoadBaseMonitor instance;

	public static LoadBaseMonitor getInstance()
	{
		if (instance == null)
		{
			instance = new LoadBaseMonitor();
		}
		return instance;
	}

	public List<LoadBase.LoadingStatus> loading_monitor = new List<LoadBase.LoadingStatus>();
}
