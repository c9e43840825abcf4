/*
 * Keeps a static table of screen masks keyed by any caller-supplied object. The first InMask for a
 * key creates a mask from a prefab under the singleton's transform, and later InMask calls reuse
 * it. OutMask hands the mask its fade-out and removes the key, and ClearMask does this for every
 * key with zero fade time. Masks can only be created after an instance has run Awake, because
 * CreateMaskObj parents them to it and returns null otherwise.
 */
using UnityEngine;
using System.Runtime.InteropServices; // DllImport するのに必要
using System;
using System.Collections.Generic;
using System.Linq;

public class OneTimeMaskManager : MonoBehaviour
{
    /// <summary>
    /// シングルトン
    /// </summary>
    public static OneTimeMaskManager instance = null;

    private static readonly string prefabPath = "Prefabs/Parts/System/Screen/OneTimeMask";

    /// <summary>
    /// Static, so entries outlive the instance whose transform their masks were created under.
    /// </summary>
    static Dictionary<object, MaskControll> masks = new Dictionary<object, MaskControll>();

    void Awake()
    {
        // The latest instance to wake becomes the singleton, and the previous component is
        // destroyed.
        if (OneTimeMaskManager.instance != null && OneTimeMaskManager.instance != this)
        {
            UnityEngine.Object.Destroy(OneTimeMaskManager.instance);
        }
        OneTimeMaskManager.instance = this;
    }

    /// <summary>
    /// _layer -1 keeps the prefab's own layers.
    /// </summary>
    public static MaskControll CreateMaskObj(int _layer = -1)
    {
        MaskControll result = null;

        if (instance != null)
        {
            UnityEngine.Object prefab = Resources.Load(prefabPath);
            GameObject image = UnityEngine.Object.Instantiate(prefab) as GameObject;

            if (_layer != -1)
            {
                image.SetLayerRecursively(_layer);
            }

            // Local transform is reset so the mask sits at the manager's origin with unit scale
            // and no rotation.
            image.transform.parent = instance.transform;
            image.transform.localPosition = Vector3.zero;
            image.transform.localScale = Vector3.one;
            image.transform.localRotation = Quaternion.identity;
            result = image.AddComponent<MaskControll>();
        }

        return result;
    }

    public static void ClearMask()
    {
        // Iterates backwards because each OutMask removes its entry from masks.
        for (int i = masks.Count - 1; i >= 0; i--)
        {
            OutMask(masks.ElementAt(i).Key, 0.0f, null);
        }
    }

    public static void InMask(object key, float fade_time, string _layer_name = null, EventDelegate onFinish = null)
    {
        MaskControll mask = null;
        if (!masks.ContainsKey(key))
        {
            int layer = -1;
            if (!string.IsNullOrEmpty(_layer_name))
            {
                layer = LayerMask.NameToLayer(_layer_name);
            }
            // With no instance the null result is still stored, so this key stays without a mask
            // until OutMask removes it.
            mask = CreateMaskObj(layer);
            masks.Add(key, mask);
        }else {
            mask = masks[key];
        }

        if (mask != null)
        {
            mask.InMask(fade_time, onFinish);
        }
    }

    public static void OutMask(object key, float fade_time, EventDelegate onFinish = null)
    {
        MaskControll mask = null;
        if (!masks.ContainsKey(key))
        {
            // Unknown key: a new mask is created only to run the fade-out and is not recorded.
            mask = CreateMaskObj();
        }else {
            mask = masks[key];
			masks.Remove(key);
        }

        if (mask != null)
        {
            mask.OutMask(fade_time, onFinish);
        }
    }

    /// <summary>
    /// Like the layer overload, but passes a color and always uses the prefab's own layers.
    /// </summary>
    public static void InMask(object key, float fade_time, Color color, EventDelegate onFinish = null)
    {
        MaskControll mask = null;
        if (!masks.ContainsKey(key))
        {
            mask = CreateMaskObj();
            masks.Add(key, mask);
        }
        else
        {
            mask = masks[key];
        }

        if (mask != null)
        {
            mask.InMask(fade_time, color, onFinish);
        }
    }

    public static void OutMask(object key, float fade_time, Color color, EventDelegate onFinish = null)
    {
        MaskControll mask = null;
        if (!masks.ContainsKey(key))
        {
            mask = CreateMaskObj();
        }
        else
        {
            mask = masks[key];
			masks.Remove(key);
        }

        if (mask != null)
        {
            mask.OutMask(fade_time, color, onFinish);
        }
    }
}
