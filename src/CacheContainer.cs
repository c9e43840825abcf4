/*
 * A pool for one kind of cached object, owned by a CacheManager<T> that destroys instances for it
 * through CacheDestory. Each slot is a CacheItem holding an instance and an in-use flag. Get hands
 * out the first free instance and marks it used, and Release clears the flag. Add puts in a new
 * instance, overwriting a free slot when replace is set or when the pool has reached CacheLimit.
 * Entries whose instance has become null are dropped, either while Get scans or when Release is
 * called with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャッシュ情報をまとめたコンテナクラス
/// Cache_Manager中から使われる
/// </summary>
/// <typeparam name="T"></typeparam>
public class CacheContainer<T> where T : class
{
    /// <summary>
    /// キャッシュ本体管理用クラス
    /// </summary>
    private CacheManager<T> mManager;

    /// <summary>
    /// キャッシュリスト
    /// </summary>
    private List<CacheItem<T>> mCacheList;

    /// <summary>
    /// リリー時の削除用キャッシュリスト
    /// </summary>
    private List<CacheItem<T>> mRemoveList;

    /// <summary>
    /// リリー時の削除を行わない場合の退避用変数
    /// </summary>
    private bool _AllowAutoRemove = true;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="manager"></param>
    public CacheContainer(CacheManager<T> manager)
    {
        this.mManager = manager;
        this.mCacheList = new List<CacheItem<T>>();
        this.mRemoveList = new List<CacheItem<T>>();
        // The default limit is 50 entries; CacheManager.SetCachaLimit can change it.
        this.CacheLimit = 50;
    }

    /// <summary>
    /// データ数の取得
    /// </summary>
    public int Count
    {
        get { return this.mCacheList.Count; }
    }

    /// <summary>
    /// インスタンスのタイプ
    /// </summary>
    public Type InstanceType
    {
        get { return typeof(T); }
    }

    /// <summary>
    /// リリース時にデータ自動削除の是非
    /// </summary>
    public bool AllowAutoRemove
    {
        get { return this._AllowAutoRemove; }
        set { this._AllowAutoRemove = value; }
    }


    /// <summary>
    /// キャッシュの数制限
    /// </summary>
    public int CacheLimit
    {
        get;
        set;
    }

    /// <summary>
    /// データ取得
    /// ただし返却後に自動ではUsedを解除しないので
    /// 利用が終了した場合はReleaseを呼ぶ必要がある
    /// これにより呼び出し側参照をクリアしてもキャッシュ側が保持し続けて
    /// 使い回すことで再生成をしないで済む
    /// </summary>
    /// <returns></returns>
    public T Get()
    {
        T result = null;

        //先頭から検索
        foreach (CacheItem<T> item in this.mCacheList)
        {
            // Entries with a null instance are queued for removal. The scan stops at the first
            // free live entry, so null entries after it wait for a later call.
            if (item.Instance == null)
            {
                //無効なインスタンスがまざっていたら
                //削除用リストに放り込む
                item.IsUsed = false;
                this.mRemoveList.Add(item);
                continue;
            }
            else if (item.IsUsed)
            {
                continue;
            }
            item.IsUsed = true;
            result = item.Instance;
            break;
        }

        // When AllowAutoRemove is false, queued entries stay in mRemoveList and are only removed
        // on a later Get made with it true.
        if (this.AllowAutoRemove)
        {
            //削除リストになにか放り込まれていたら
            //リストから削除して、キャッシュ自体も削除を行う
            foreach (CacheItem<T> item in this.mRemoveList)
            {
                this.mCacheList.Remove(item);
                if (item.Instance != null)
                {
                    this.mManager.CacheDestory(item);
                }
            }
            this.mRemoveList.Clear();
        }

        return result;
    }

    /// <summary>
    /// 利用済みインスタンスを開放
    /// </summary>
    /// <param name="instance"></param>
    public void Release(T instance)
    {
        // A null argument releases nothing; it sweeps out every entry whose instance is null.
        if (instance == null)
        {
            //nullの場合はnullチェックをつけなかったもので
            //ローカル変数を破って消し忘れはないかチェック
            int i = 0;
            while (i < this.mCacheList.Count)
            {
                //defaultがあったら消す
                if (this.mCacheList[i].Instance == null)
                {
                    this.mCacheList.RemoveAt(i);
                    // i is not advanced after RemoveAt, because the next entry has moved into
                    // index i.
                    continue;
                }
                i++;
            }
            return;
        }
        // The instance is matched by reference. One that is not in the list is ignored, and
        // nothing is destroyed.
        foreach (CacheItem<T> item in this.mCacheList)
        {
            //キャッシュにない場合はスルー
            if (instance != item.Instance)
            {
                continue;
            }
            //あったら利用済み状態を解除
            item.IsUsed = false;
            break;
        }
    }


    /// <summary>
    /// キャッシュに登録
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="used"></param>
    public bool Add(T instance, bool used, bool replace = false)
    {
        if (instance == null)
        {
            return false;
        }

        foreach (CacheItem<T> item in this.mCacheList)
        {
            //同一オブジェクトが入っていたら
            //スルー
            if (instance == item.Instance)
            {
                return false;
            }

            //replaceが有効かつ
            //データが未使用になっている場合は
            //そこに強引に放り込む
            if (replace && !item.IsUsed)
            {
                this.mManager.CacheDestory(item);
                item.Instance = instance;
                item.IsUsed = used;
                return true;
            }
        }

        //空きがなかったので新規の格納部を作って突っ込む
        CacheItem<T> c = new CacheItem<T>(instance);
        c.IsUsed = used;
        //制限数をオーバーしたら
        //追加しないで格納済みの未使用キャッシュを上書きして
        //空いてるのがなかったら追加する
        if (this.Count >= this.CacheLimit)
        {
            // At CacheLimit, the first empty or free slot is overwritten and its old instance
            // destroyed; when no slot is free, the item is appended anyway.
            for (int i = 0; i < this.Count; i++)
            {
                if (this.mCacheList[i].Instance == null || !this.mCacheList[i].IsUsed)
                {
                    var tmp = this.mCacheList[i];
                    this.mCacheList[i] = c;
                    this.mManager.CacheDestory(tmp);
                    return true;
                }
            }
            this.mCacheList.Add(c);
        }
        else
        {
            this.mCacheList.Add(c);
        }

        return true;
    }

    /// <summary>
    /// キャッシュされているデータの消去
    /// </summary>
    public void Clear()
    {
        // Every entry, used or not, has its instance destroyed by the manager before the list is
        // emptied.
        foreach (CacheItem<T> cache in this.mCacheList)
        {
            this.mManager.CacheDestory(cache);
        }

        this.mCacheList.Clear();
    }
}
