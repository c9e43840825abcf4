/*
 * Pools GameObjects by name: it activates them when handed out, deactivates them on release, and
 * destroys them with DestroyImmediate when a container drops or overwrites one.
 */
using System;
using UnityEngine;


/// <summary>
/// ObjectCacheが所持しているすべてのGameObjectを管理
/// Instantiate, Destroyのコストを低く抑えるために
/// GameObjectをオブジェクトプール的に管理するための部品
/// </summary>
public class ObjectCacheManager : CacheManager<GameObject>
{
    public override GameObject Get(string name)
    {
        GameObject instance = base.Get(name);
        instance.SetActive(true);
        return instance;
    }
    public override GameObject GetOrCreate(string name, System.Func<GameObject> callback)
    {
        GameObject instance = base.GetOrCreate(name, callback);
        instance.SetActive(true);
        return instance;
    }

    public override void Release(string name, GameObject instance)
    {
        instance.SetActive(false);
        base.Release(name, instance);
    }

    public override void CacheDestory(CacheItem<GameObject> cache)
    {
        // DestroyImmediate removes the object at once rather than at the end of the frame.
        UnityEngine.Object.DestroyImmediate(cache.Instance);
        cache = null;
    }
}
