using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lookups, parenting and removal on a GameObject. ComponentExtension hands the same calls on from
/// a component to its GameObject.
/// </summary>
public static partial class GameObjectExtension
{
	#region Get
	/// <summary>
	/// The component of type T; one is added when the object has none.
	/// </summary>
	public static T GetComponentSafe<T>(this GameObject self) where T : Component
	{
		T component = self.GetComponent<T>();
		return component != null ? component : self.AddComponent<T>();
	}

	/// <summary>
	/// The first T on the object or its children; one is added to the object when none is found.
	/// </summary>
	public static T GetComponentInChildrenSafe<T>(this GameObject self) where T : Component
	{
		T component = self.GetComponentInChildren<T>();
		return component != null ? component : self.AddComponent<T>();
	}

	/// <summary>
	/// Every T on the children and deeper, leaving out the ones on the object itself.
	/// </summary>
	public static T[] GetComponentsInChildrenWithoutSelf<T>(this GameObject self, bool includeInactive = false) where T : Component
	{
		return self.GetComponentsInChildren<T>(includeInactive).Where(c => c.gameObject != self).ToArray();
	}

	/// <summary>
	/// The object named targetName below this one (see FindDeep) and its component T, or null.
	/// With isSafe the component is added to the found object when it has none.
	/// </summary>
	public static T GetComponentFromTarget<T>(this GameObject self, string targetName, bool includeInactive = false, bool isSafe = false) where T : Component
	{
		GameObject target = self.FindDeep(targetName, includeInactive);
		if (target == null) return null;
		return isSafe ? target.GetComponentSafe<T>() : target.GetComponent<T>();
	}

	/// <summary>
	/// The parent's GameObject, or null at the top of the hierarchy.
	/// </summary>
	public static GameObject GetParent(this GameObject self)
	{
		Transform parent = self.transform.parent;
		return parent != null ? parent.gameObject : null;
	}

	/// <summary>
	/// The GameObject at the top of this object's hierarchy (the object itself when it has no parent).
	/// </summary>
	public static GameObject GetRoot(this GameObject self)
	{
		return self.transform.root.gameObject;
	}

	/// <summary>
	/// The object's own active flag (activeSelf).
	/// </summary>
	public static bool GetActive(this GameObject self)
	{
		return self.activeSelf;
	}

	/// <summary>
	/// The direct children only; inactive ones are left out unless includeInactive.
	/// </summary>
	public static GameObject[] GetChildrenWithoutGrandchildren(this GameObject self, bool includeInactive = false)
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in self.transform)
		{
			if (includeInactive || child.gameObject.activeSelf) children.Add(child.gameObject);
		}
		return children.ToArray();
	}

	/// <summary>
	/// Every object below this one, children and grandchildren alike, parents before their
	/// children; inactive ones and everything under them are left out unless includeInactive.
	/// </summary>
	public static GameObject[] GetChildren(this GameObject self, bool includeInactive = false)
	{
		List<GameObject> children = new List<GameObject>();
		foreach (GameObject child in self.GetChildrenWithoutGrandchildren(includeInactive))
		{
			children.Add(child);
			children.AddRange(child.GetChildren(includeInactive));
		}
		return children.ToArray();
	}

	/// <summary>
	/// Runs action on each direct child, inactive ones included.
	/// </summary>
	public static void ExecuteChildrenWithoutGrandchildren(this GameObject self, Action<GameObject> action)
	{
		foreach (GameObject child in self.GetChildrenWithoutGrandchildren(true))
		{
			action(child);
		}
	}

	/// <summary>
	/// Runs action on every object below this one (see GetChildren); inactive ones are included
	/// unless includeInactive is false.
	/// </summary>
	public static void ExecuteChildren(this GameObject self, Action<GameObject> action, bool includeInactive = true)
	{
		foreach (GameObject child in self.GetChildren(includeInactive))
		{
			action(child);
		}
	}
	#endregion

	#region Find
	/// <summary>
	/// The child at path ("a/b/c", as Transform.Find reads it), or null.
	/// </summary>
	public static GameObject FindGameObject(this GameObject self, string path)
	{
		Transform found = self.transform.Find(path);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// The component T of the child at path, or null when the child or the component is missing.
	/// </summary>
	public static T FindComponent<T>(this GameObject self, string path) where T : Component
	{
		GameObject found = self.FindGameObject(path);
		return found != null ? found.GetComponent<T>() : null;
	}

	/// <summary>
	/// Same as Transform.Find on this object's transform.
	/// </summary>
	public static Transform FindChild(this GameObject self, string path)
	{
		return self.transform.Find(path);
	}

	/// <summary>
	/// The first object named name below this one, searched depth first at any depth. Inactive
	/// objects and everything under them are skipped unless includeInactive.
	/// </summary>
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = false)
	{
		foreach (Transform child in self.transform)
		{
			if (!includeInactive && !child.gameObject.activeSelf) continue;
			if (child.name == name) return child.gameObject;
			GameObject found = child.gameObject.FindDeep(name, includeInactive);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>
	/// The object named name below this one, searched level by level down to sibling_X levels, so
	/// the match nearest the top wins. Inactive objects are searched too unless includeInactive is false.
	/// </summary>
	public static GameObject FindDeepest(this GameObject self, string name, int sibling_X = 10, bool includeInactive = true)
	{
		List<Transform> level = new List<Transform>() { self.transform };
		for (int depth = 0; depth < sibling_X && level.Count > 0; depth++)
		{
			List<Transform> next = new List<Transform>();
			foreach (Transform parent in level)
			{
				foreach (Transform child in parent)
				{
					if (!includeInactive && !child.gameObject.activeSelf) continue;
					if (child.name == name) return child.gameObject;
					next.Add(child);
				}
			}
			level = next;
		}
		return null;
	}
	#endregion

	#region Set
	public static void SetParent(this GameObject self, GameObject parent, bool worldPositionStays = true)
	{
		self.transform.SetParent(parent != null ? parent.transform : null, worldPositionStays);
	}

	public static void SetParent(this GameObject self, Component parent, bool worldPositionStays = true)
	{
		self.transform.SetParent(parent != null ? parent.transform : null, worldPositionStays);
	}

	public static void SetLayerRecursively(this GameObject self, int layer)
	{
		self.layer = layer;
		foreach (Transform child in self.transform)
		{
			child.gameObject.SetLayerRecursively(layer);
		}
	}

	public static void SetLayerRecursively(this GameObject self, string layerName)
	{
		self.SetLayerRecursively(LayerMask.NameToLayer(layerName));
	}

	public static void SetTagRecursively(this GameObject self, string tag)
	{
		self.tag = tag;
		foreach (Transform child in self.transform)
		{
			child.gameObject.SetTagRecursively(tag);
		}
	}
	#endregion

	#region Add / Remove
	/// <summary>
	/// Removes T at once when present and adds a fresh one, so its loading starts over.
	/// </summary>
	public static T ReAddingComponent<T>(this GameObject self) where T : Component
	{
		T old = self.GetComponent<T>();
		if (old != null) UnityEngine.Object.DestroyImmediate(old);
		return self.AddComponent<T>();
	}

	/// <summary>
	/// Destroys the first T at the end of the frame, when there is one.
	/// </summary>
	public static void RemoveComponent<T>(this GameObject self) where T : Component
	{
		T component = self.GetComponent<T>();
		if (component != null) UnityEngine.Object.Destroy(component);
	}

	/// <summary>
	/// Destroys every T on the object at the end of the frame.
	/// </summary>
	public static void RemoveComponents<T>(this GameObject self) where T : Component
	{
		foreach (T component in self.GetComponents<T>())
		{
			UnityEngine.Object.Destroy(component);
		}
	}

	/// <summary>
	/// Destroys every T on the object and below it, inactive ones included, at the end of the frame.
	/// </summary>
	public static void RemoveComponentsInChildren<T>(this GameObject self) where T : Component
	{
		foreach (T component in self.GetComponentsInChildren<T>(true))
		{
			UnityEngine.Object.Destroy(component);
		}
	}

	/// <summary>
	/// Destroys the first T at once; the object must have one.
	/// </summary>
	public static void RemoveComponentImmediate<T>(this GameObject self) where T : Component
	{
		UnityEngine.Object.DestroyImmediate(self.GetComponent<T>());
	}

	/// <summary>
	/// Destroys the first T at once when there is one.
	/// </summary>
	public static void RemoveComponentImmediateSafe<T>(this GameObject self) where T : Component
	{
		T component = self.GetComponent<T>();
		if (component != null) UnityEngine.Object.DestroyImmediate(component);
	}

	/// <summary>
	/// Destroys the object (and its children) at the end of the frame.
	/// </summary>
	public static void RemoveSelf(this GameObject self)
	{
		UnityEngine.Object.Destroy(self);
	}

	/// <summary>
	/// Destroys the object (and its children) at once.
	/// </summary>
	public static void RemoveSelfImmediate(this GameObject self)
	{
		UnityEngine.Object.DestroyImmediate(self);
	}
	#endregion
}
