/*
 * Caches child GameObjects found by name under a root object, so repeated joint lookups skip the
 * deep hierarchy search. The static cache is shared by all instances and is cleared by Reset or
 * when any ModelJointCashier is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelJointCashier : MonoBehaviour
{
  static Dictionary<GameObject, Dictionary<string, GameObject>> mJointCache = new Dictionary<GameObject, Dictionary<string, GameObject>>();

  public static GameObject GetJoint(GameObject obj, string jointName, int _deep = 10)
  {
    if (obj == null) return null;

    if (!mJointCache.ContainsKey(obj)) mJointCache.Add(obj, new Dictionary<string, GameObject>());

    if (mJointCache[obj].ContainsKey(jointName))
    {
      return mJointCache[obj][jointName];
    }
    GameObject findResult = obj.FindDeepest(jointName, _deep, true);
    // Misses are not cached, so a missing name is searched again on every call.
    if (findResult == null)
    {
      return null;
    }

    mJointCache[obj].Add(jointName, findResult);
    return findResult;
  }
  public static void Reset()
  {
    mJointCache.Clear();
  }

  public static void Remove(GameObject obj)
  {
    if (obj != null && mJointCache.ContainsKey(obj))
    {
      mJointCache.Remove(obj);
    }
  }

  void OnDestroy()
  {
    mJointCache.Clear();
  }
}
