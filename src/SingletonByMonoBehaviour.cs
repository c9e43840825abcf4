/*
 * Keeps one static instance of each MonoBehaviour subclass T, found, created or registered on
 * demand. When nothing is cached, Instance searches objects tagged GameController, then
 * GameManager, for a T component. CreateInstance and AttachToObject add one explicitly and can
 * replace the cached one. Awake registers the first component to wake and destroys later
 * duplicates. The static field belongs to each closed generic type, so every T has its own slot.
 */
using UnityEngine;

/// <summary>
/// シングルトン化を実現するスーパークラス
/// </summary>
public abstract class SingletonByMonoBehaviour<T> : MonoBehaviour where T : SingletonByMonoBehaviour<T>
{
    private static T _instance = default(T);

    protected static readonly string[] findTags = new[] { "GameController", "GameManager" };
    public static T Instance
    {
        get
        {
            // インスタンスがなかった時にゲームオブジェクトから探し出す
            if (_instance == null)
            {
				var classType = typeof(T);
                foreach (var tag in findTags)
                {
                    var gameobjects = GameObject.FindGameObjectsWithTag(tag);
                    foreach (var g in gameobjects)
                    {
                        // A null result is still stored, and the search goes on; the first object
                        // carrying T wins.
                        _instance = (T)g.GetComponent(classType);
                        if (_instance != null)
                        {
                            return _instance;
                        }
                    }
                }
            }
            // If nothing was found this is null, and the next access searches again.
            return _instance;
        }
    }

    
    /// <summary>
    /// 指定される親にくっつける
    /// </summary>
    /// <param name="obj"></param>
    public static void AttachToObject(GameObject obj, bool reattach = false)
    {
        if (_instance != null)
        {
            if (reattach)
            {
                // Reattaching removes only the old component and keeps its GameObject;
                // CreateInstance instead destroys the whole object.
                RemoveSelfImmediate();
            }
            else
            {
                return;
            }
        }

        // AddComponent runs the new component's Awake at once. With _instance null, CheckInstance
        // registers it, and this line stores the same component.
        _instance = obj.AddComponent<T>();
    }
    
    /// <summary>
    /// インスタンスを作る
    /// </summary>
	public static void CreateInstance(bool reattach = false)
	{
		if (_instance != null)
		{
            if(reattach){
                DestorySelfImmediate();
            }else{
                return;
            }
		}

        GameObject obj = new GameObject(typeof(T).Name);
        // The tag lets the Instance search find this object again; Unity throws if the tag is not
        // defined in the project.
        obj.tag = "GameManager";
        _instance = obj.AddComponent<T>();
	}

    /// <summary>
    /// 指定のゲームオブジェクトを親にしてインスタンスを作る
    /// </summary>
	public static void CreateInstance(GameObject parent, bool reattach = false)
	{
		if (_instance != null)
		{
            if (reattach)
            {
                DestorySelfImmediate();
            }
            else
            {
                return;
            }
		}

        GameObject obj = new GameObject(typeof(T).Name);
		obj.tag = "GameManager";
        obj.SetParent(parent, false);
		_instance = obj.AddComponent<T>();
	}

    /// <summary>
    /// このインスタンスを即破棄
    /// </summary>
    public static void RemoveSelfImmediate()
    {
        DestroyImmediate(_instance);
        _instance = default(T);
    }

    /// <summary>
    /// インスタンスのあるゲームオブジェクト自体をDestroyImmediateする
    /// </summary>
    public static void DestorySelfImmediate()
    {
        if( _instance == null )return;
        DestroyImmediate(_instance.gameObject);
        _instance = default(T);
    }

     
    //-------------------------------------------------------------//
    //
    // インスタンスの有無
    //
    //-------------------------------------------------------------//

    /// <summary>
    /// インスタンスが存在するか確認する
    /// </summary>
    /// <returns><c>true</c> if this instance has instance; otherwise, <c>false</c>.</returns>	
    public static bool HasInstance()
    {
        return _instance != null;
    }
    
    /// <summary>
    /// インスタンスを確認する
    /// nullだった時にthisだった場合は生成とみなす
    /// nullではなく自身のインスタンスでない場合は消滅とみなす
    /// nullではなく自身のインスタンスの場合は問題なしとみなす
    /// </summary>
    /// <returns>The instance.</returns>
    private bool CheckInstance()
    {
        // Null means this is the first instance, so it registers itself.
        if (_instance == null)
        {
            _instance = (T)this;
            return true;
        }
        else if (Instance == this)
        {
            return true;
        }

        // Only the duplicate component is destroyed, not its GameObject.
        Destroy(this);
        return false;
    }

    protected virtual void Awake()
    {
        CheckInstance();
    }
}
