using System;
using UnityEngine;

/// <summary>
/// GameObjectExtension's calls made on a component: each is handed on to the component's
/// GameObject, except RemoveSelf and RemoveSelfImmediate, which remove the component alone.
/// </summary>
public static class ComponentExtension
{
	public static T GetComponentSafe<T>(this Component self) where T : Component
	{
		return self.gameObject.GetComponentSafe<T>();
	}

	/// <summary>
	/// As GetComponentSafe, then setup is run on the component.
	/// </summary>
	public static T GetComponentSafe<T>(this Component self, Action<T> setup) where T : Component
	{
		T component = self.gameObject.GetComponentSafe<T>();
		setup(component);
		return component;
	}

	public static T[] GetComponentsInChildrenWithoutSelf<T>(this Component self, bool includeInactive = false) where T : Component
	{
		return self.gameObject.GetComponentsInChildrenWithoutSelf<T>(includeInactive);
	}

	public static T GetComponentFromTarget<T>(this Component self, string targetName, bool includeInactive = false, bool isSafe = false) where T : Component
	{
		return self.gameObject.GetComponentFromTarget<T>(targetName, includeInactive, isSafe);
	}

	public static GameObject GetParent(this Component self)
	{
		return self.gameObject.GetParent();
	}

	public static GameObject GetRoot(this Component self)
	{
		return self.gameObject.GetRoot();
	}

	public static bool GetActive(this Component self)
	{
		return self.gameObject.activeSelf;
	}

	public static void SetActive(this Component self, bool value)
	{
		self.gameObject.SetActive(value);
	}

	public static GameObject[] GetChildren(this Component self, bool includeInactive = false)
	{
		return self.gameObject.GetChildren(includeInactive);
	}

	/// <summary>
	/// The direct child at index (sibling order), as its GameObject.
	/// </summary>
	public static GameObject GetChild(this Component self, int index)
	{
		return self.transform.GetChild(index).gameObject;
	}

	public static void ExecuteChildren(this Component self, Action<GameObject> action, bool includeInactive = true)
	{
		self.gameObject.ExecuteChildren(action, includeInactive);
	}

	public static GameObject FindGameObject(this Component self, string path)
	{
		return self.gameObject.FindGameObject(path);
	}

	public static T FindComponent<T>(this Component self, string path) where T : Component
	{
		return self.gameObject.FindComponent<T>(path);
	}

	public static GameObject FindDeep(this Component self, string name, bool includeInactive = false)
	{
		return self.gameObject.FindDeep(name, includeInactive);
	}

	public static GameObject FindDeepest(this Component self, string name, int sibling_X = 10, bool includeInactive = true)
	{
		return self.gameObject.FindDeepest(name, sibling_X, includeInactive);
	}

	public static void SetParent(this Component self, GameObject parent, bool worldPositionStays = true)
	{
		self.gameObject.SetParent(parent, worldPositionStays);
	}

	public static void SetParent(this Component self, Component parent, bool worldPositionStays = true)
	{
		self.gameObject.SetParent(parent, worldPositionStays);
	}

	public static void SetLayerRecursively(this Component self, int layer)
	{
		self.gameObject.SetLayerRecursively(layer);
	}

	public static void SetLayerRecursively(this Component self, string layerName)
	{
		self.gameObject.SetLayerRecursively(layerName);
	}

	public static T ReAddingComponent<T>(this Component self) where T : Component
	{
		return self.gameObject.ReAddingComponent<T>();
	}

	public static void RemoveComponent<T>(this Component self) where T : Component
	{
		self.gameObject.RemoveComponent<T>();
	}

	/// <summary>
	/// Destroys the T on this component's GameObject at the end of the frame, when there is one.
	/// </summary>
	public static void RemoveComponentSafe<T>(this Component self) where T : Component
	{
		self.gameObject.RemoveComponent<T>();
	}

	/// <summary>
	/// Destroys this component at the end of the frame; its GameObject stays.
	/// </summary>
	public static void RemoveSelf(this Component self)
	{
		UnityEngine.Object.Destroy(self);
	}

	/// <summary>
	/// Destroys this component at once; its GameObject stays.
	/// </summary>
	public static void RemoveSelfImmediate(this Component self)
	{
		UnityEngine.Object.DestroyImmediate(self);
	}
}
