using UnityEngine;

/// <summary>
/// GameObjectExtension's calls that hand on to the program's own classes (joints, character
/// temps, event triggers, prefab copies, auto components).
/// </summary>
public static partial class GameObjectExtension
{
	/// <summary>
	/// The joint of a model, looked up and cached by ModelJointCashier.
	/// </summary>
	public static GameObject GetJoint(this GameObject self, string jointName, int deep = 10)
	{
		return ModelJointCashier.GetJoint(self, jointName, deep);
	}

	/// <summary>
	/// The component kept by ObjectCharacterTemp for this object.
	/// </summary>
	public static T GetTemp<T>(this GameObject self) where T : Component
	{
		return ObjectCharacterTemp.GetTemp<T>(self);
	}

	/// <summary>
	/// Adds event trigger (default onClick) on this object that calls methodName on target.
	/// </summary>
	public static UIEventTrigger AddEventTrigger(this GameObject self, MonoBehaviour target, string methodName, string trigger = "onClick")
	{
		return LPDNGUI.AddEventTrigger(self, target, methodName, trigger);
	}

	/// <summary>
	/// A copy of this object under parent.
	/// </summary>
	public static GameObject Create(this GameObject original, GameObject parent)
	{
		return FactoryPrefab.Create(original, parent);
	}

	public static LoadPrefabs CreateAutoComponentObjectFromIndex(this GameObject self, ILocationEntity targetLocation, string index)
	{
		return LoaderAttatch.CreateAutoComponentObjectFromIndex(self, targetLocation, index);
	}
}
