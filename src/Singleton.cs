
/// <summary>
/// A plain (non-component) class with one shared instance, made on first GetInstance.
/// ClearInstance drops it, so the next GetInstance starts afresh.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T instance;

	public static T GetInstance()
	{
		if (instance == null)
		{
			instance = new T();
		}
		return instance;
	}

	public static void ClearInstance()
	{
		instance = null;
	}
}
