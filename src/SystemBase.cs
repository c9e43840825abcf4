using UnityEngine;

/// <summary>
/// Base of the system components (controllers and managers) that live once in a scene. Instance
/// finds the component on first use and keeps it, so it stays reachable while its object is
/// hidden; it is cleared when that component is destroyed.
/// </summary>
public abstract class SystemBase<T> : MonoBehaviour where T : SystemBase<T>
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance;
		}
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
