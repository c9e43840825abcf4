/// <summary>
/// キャッシュ情報をラップしたクラス
/// </summary>
/// <typeparam name="T"></typeparam>
public class CacheItem<T>
{
    private T mInstance;

    /// <summary>
    /// A new item starts out marked in use, and CacheContainer.Add then sets the flag from its used
    /// argument.
    /// </summary>
    public CacheItem(T instance)
    {
        this.mInstance = instance;
        this.IsUsed = true;
    }

    public T Instance
    {
        get { return this.mInstance; }
        set { this.mInstance = value; }
    }

    public bool IsUsed
    {
        get;
        set;
    }
}
