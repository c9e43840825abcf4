/*
 * Creates GameObjects from Resources paths or from existing objects and prepares them in one
 * place. Every Create overload clones a prefab and hands it to Initialize, which names, activates,
 * parents and places the clone.
 */
using System;
using UnityEngine;

public class FactoryPrefab{

	public static GameObject Create(string path){
		return FactoryPrefab.Create(Load<GameObject>(path), (GameObject)null);
	}

	public static GameObject Create(string path, GameObject parent){
		return FactoryPrefab.Create(Load<GameObject>(path), parent);
	}

	public static GameObject Create(string path, GameObject parent, string name, bool awake){
		return FactoryPrefab.Create(Load<GameObject>(path), getTransform(parent), name, awake);
	}

	/// <summary>
	/// With no parent given, the clone goes under the original's parent, keeps the original's name
	/// and starts active.
	/// </summary>
	public static GameObject Create(GameObject original){
		return FactoryPrefab.Create(original, getParentTransform(original), original.name, true);
	}

	public static GameObject Create(GameObject original, string name){
		return FactoryPrefab.Create(original, getParentTransform(original), name, true);
	}

	public static GameObject Create(GameObject original, GameObject parent){
		return FactoryPrefab.Create(original, getTransform(parent), original.name, true);
	}

	public static GameObject Create(GameObject original, Transform parent, string name, bool awake = true){
		return FactoryPrefab.Initialize(
			/* */GameObject.Instantiate(original),
			original, parent, name, awake);
	}

	public static GameObject Initialize(GameObject go, GameObject parent){
		return FactoryPrefab.Initialize(go, null, getTransform(parent));
	}

	public static GameObject Initialize(GameObject go, GameObject original, Transform parent){
		return FactoryPrefab.Initialize(go, original, parent, null, true);
	}

	/// <summary>
	/// Parenting comes before the local values are copied, so the clone keeps the original's scale,
	/// position and rotation relative to its new parent. Without an original, only scale and
	/// position are reset; rotation, layer and tag stay as instantiated. A null name keeps the name
	/// Instantiate gave.
	/// </summary>
	public static GameObject Initialize(GameObject go, GameObject original, Transform parent, string name, bool awake){
		if(name != null) go.name = name;
		go.SetActive(awake);
		if(parent != null) go.transform.parent = parent;
		if(original != null){
			go.transform.localScale = original.transform.localScale;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			go.layer = original.layer;
			go.tag = original.tag;
		}else{
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	private static Transform getTransform(GameObject original){
		return (original != null) ? original.transform : null;
	}

	private static Transform getParentTransform(GameObject original){
		return (original != null && original.transform.parent != null) ? original.transform.parent : null;
	}

	/// <summary>
	/// Returns null and logs an error when the path has no resource, when the asset is not a T, or
	/// when loading throws.
	/// </summary>
	public static T Load<T>(string filename) where T: UnityEngine.Object {
		try {
			var loadResult = Resources.Load (filename) as T;
			if (loadResult == null) {
				Debug.LogError ("! missing file  ...name: " + filename);
			}

			return loadResult;
		} catch (Exception e) {
			Console.WriteLine ("{0} Exception caught.", e);
			Debug.LogError ("! missing file  ...name: " + filename);

			return null;
		}
	}
}
