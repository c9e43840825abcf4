using System;
using UnityEngine;

/// <summary>
/// BulletBase用のキャッシュ管理クラス
/// </summary>
public class BulletCacheManager : CacheManager<BulletBase>
{
    /// <summary>
    /// base.Get returns null for an unknown name or when no bullet is free, and that null
    /// is passed back to the caller.
    /// </summary>
    public override BulletBase Get(string name)
    {
        BulletBase instance = base.Get(name);
        if (instance != null)
        {
            instance.gameObject.SetActive(true);
        }
        return instance;
    }

    public override BulletBase GetOrCreate(string name, System.Func<BulletBase> callback)
    {
        BulletBase instance = base.GetOrCreate(name, callback);
        instance.gameObject.SetActive(true);
        return instance;
    }

    /// <summary>
    /// Deactivated before being marked free, so a pooled bullet stays hidden while idle.
    /// </summary>
    public override void Release(string name, BulletBase instance)
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(false);
        }
        base.Release(name, instance);
    }

    /// <summary>
    /// Instance is set to null after DestroyBullet so the slot reads as empty.
    /// </summary>
    public override void CacheDestory(CacheItem<BulletBase> cache)
    {
        if(cache == null || cache.Instance == null)
        {
            return;
        }
        cache.Instance.DestroyBullet();
        cache.Instance = null;
    }
}
