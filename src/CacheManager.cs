/*
 * Keeps one CacheContainer per name and routes get, create and release calls to it. Subclasses
 * decide how an instance is torn down by overriding CacheDestory, which the containers call when
 * they drop or overwrite an instance.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ゲーム中利用される部品を管理するマネージャ
/// </summary>
/// <typeparam name="T"></typeparam>
public class CacheManager<T> where T : class
{
    protected Dictionary<string, CacheContainer<T>> mCacheData;

    public CacheManager()
    {
        this.mCacheData = new Dictionary<string, CacheContainer<T>>();
    }

    /// <summary>
    /// キャッシュの数制限
    /// </summary>
    /// <param name="name"></param>
    /// <param name="limit"></param>
    public void SetCachaLimit(string name, int limit)
    {
        // Creates the named container if needed, so a limit can be set before any instance is
        // cached.
        if (!this.mCacheData.ContainsKey(name))
        {
            this.mCacheData.Add(name, new CacheContainer<T>(this));
        }

        this.mCacheData[name].CacheLimit = limit;
    }

    /// <summary>
    /// キャッシュ取得
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public virtual T Get(string name)
    {
        // Get never creates a container, so an unknown name gives null.
        if (!this.mCacheData.ContainsKey(name))
        {
            return null;
        }
        return this.mCacheData[name].Get();
    }

    /// <summary>
    /// Get, Create を一回で行えます。
    /// </summary>
    /// <param name="name"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public virtual T GetOrCreate(string name, Func<T> callback)
    {
        if (!this.mCacheData.ContainsKey(name))
        {
            this.mCacheData.Add(name, new CacheContainer<T>(this));
        }
        var result = this.mCacheData[name].Get();
        if (result != null)
        {
            return result;
        }

        // The callback runs only when no free instance exists. A non-null result is cached as
        // already in use, and a null result is returned without caching.
        result = callback();
        if (result != null)
        {
            this.mCacheData[name].Add(result, true, false);
        }
        return result;
    }

    /// <summary>
    /// キャッシュ開放
    /// </summary>
    /// <param name="name"></param>
    /// <param name="instance"></param>
    public virtual void Release(string name, T instance)
    {
        // Releasing under an unknown name does nothing.
        if (!this.mCacheData.ContainsKey(name))
        {
            return;
        }
        this.mCacheData[name].Release(instance);
    }

    

    /// <summary>
    /// キャッシュで所持しているオブジェクトのリリース用
    /// オーバーライドして各々に合わせて処理を専用のキャッシュ派生クラス側で記述
    /// </summary>
    /// <param name="cache"></param>
    public virtual void CacheDestory(CacheItem<T> cache)
    {
    }

    /// <summary>
    /// キャッシュ消去
    /// </summary>
    public virtual void Clear()
    {
        foreach (var item in this.mCacheData)
        {
            item.Value.Clear();
        }
        // Dropping the names also drops any limits set through SetCachaLimit.
        this.mCacheData.Clear();
    }
}
