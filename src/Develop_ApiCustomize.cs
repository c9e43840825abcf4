using UnityEngine;

/// <summary>
/// Debug target for api customizing: TargetClassName picks the loader type it applies to (empty
/// means every type).
/// </summary>
public class Develop_ApiCustomize : MonoBehaviour
{
	public static Develop_ApiCustomize instance;

	public string TargetClassName;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
