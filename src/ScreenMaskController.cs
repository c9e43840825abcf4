using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full-screen collider that blocks input while any caller holds it. Each caller raises and
/// releases the mask under its own key; the mask stays up while at least one key is held, and a
/// key raised twice is released by one release.
/// </summary>
public class ScreenMaskController : MonoBehaviour
{
	static ScreenMaskController instance = null;
	static HashSet<string> keys = new HashSet<string>();

	/// <summary>
	/// The mask object of the scene.
	/// </summary>
	public static ScreenMaskController getInstance()
	{
		return instance;
	}

	/// <summary>
	/// Raises (true) or releases (false) the mask for key. Keys are kept even before the mask object
	/// exists, and the object follows them once it wakes.
	/// </summary>
	public static void setActive(bool bl, string key)
	{
		if (bl)
		{
			keys.Add(key);
		}
		else
		{
			keys.Remove(key);
		}
		Apply();
	}

	/// <summary>
	/// Drops every key and lowers the mask.
	/// </summary>
	public static void Clear()
	{
		keys.Clear();
		Apply();
	}

	static void Apply()
	{
		if (instance)
		{
			instance.gameObject.SetActive(keys.Count > 0);
		}
	}

	void Awake()
	{
		instance = this;
		Apply();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
