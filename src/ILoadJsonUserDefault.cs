/*
 * A Unity component that loads an array of T from JSON and keeps the items in a dictionary keyed
 * by string. Awake stores the newest component in a static field and counts live components, and
 * OnDestroy clears that field once the count falls to zero. Start calls Load only when the
 * dictionary is empty and isLoadable allows it. Load fetches from a path built from T's type name
 * and uses LoadJsons as the reader. The parsed array comes back through setParams, which keys each
 * item by its ISetting index or else its position; the AddJsonData overloads instead replace the
 * dictionary from JSON text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public partial class ILoadJsonUserDefault<T> : ILoadStreamUser
    where T : class
{
    /// <summary>
    /// Counts Awake calls minus OnDestroy calls. Each closed generic type (one per T) keeps its own
    /// count.
    /// </summary>
    private static int instanceCount = 0;
    /// <summary>
    /// Each Awake overwrites this, so with several live components GetInstance returns the one
    /// woken last. It is null after Reset or once every component is destroyed.
    /// </summary>
    protected static ILoadJsonUserDefault<T> instance;

    // データ件数
    public int data_count;
    public string text;

    /// <summary>
    /// Items keyed by their ISetting index. AddData replaces the whole dictionary.
    /// </summary>
    protected Dictionary<string, T> data = new Dictionary<string, T>();

    /**
	 * constructor
	 */
    public ILoadJsonUserDefault()
        : base()
    {

    }
    public static LoaderSetting.pathType mytype = LoaderSetting.pathType.Json;
    public static ILoadJsonUserDefault<T> GetInstance()
    {
        return instance;
    }

    public override void OnDestroy()
    {
        instanceCount--;

        if (instanceCount <= 0)
        {
            instance = null;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Clears the static state without touching live components. A later OnDestroy then drives the
    /// count below zero, which still leaves the instance null.
    /// </summary>
    public static void Reset()
    {
        instanceCount = 0;
        instance = null;
    }


    public virtual string getMyApiName()
    {
        return typeof(T).ToString();
    }

    public virtual string getApiName()
    {
        return LoaderSetting_Method.getApiPath(getMyApiName(), mytype, null);
    }

    public override void OnError(object message)
    {
        // Marks the load done before the base handler runs, so actionOnError callbacks already see
        // _isLoaded as true.
        setLoaded(true);
        base.OnError(message);
    }

    public override LoaderSetting.pathType getStreamType()
    {
        return mytype;
    }

    public virtual T Get(string index)
    {
        // A missing key logs an error and returns null instead of throwing.
        if (!data.ContainsKey(index))
        {
            Debug.LogError("data is not containsKey! @ {0}, {1}", typeof(T), index);
            return null;
        }
        return data[index];
    }
    public virtual T Get(System.Func<KeyValuePair<string, T>, bool> selecter)
    {
        // Returns null when there is no data. A selector that matches nothing makes First throw
        // InvalidOperationException.
        if (data == null || data.Count == 0)
        {
            return null;
        }
        if (selecter == null)
        {
            // With a null selector, the first entry in the dictionary's enumeration order is
            // returned.
            selecter = _ => true;
        }
        return data.First(selecter).Value;
    }
    public virtual Dictionary<string, T> GetAll()
    {
        return data;
    }

    public bool Contains(string index)
    {
	    return data.ContainsKey(index);
	}

    public virtual Tr Get<Tr>(string index) where Tr : class
    {
        if (data.ContainsKey(index))
        {
            // Returns null both for a missing key and for an item that is not a Tr.
            return data[index] as Tr;
        }
        else
        {
            return null;
        }
    }
    public virtual Dictionary<string, Tr> GetAll<Tr>() where Tr : class
    {
        // Every key is kept; values that are not a Tr become null.
        return data.ToDictionary(c => c.Key, c => c.Value as Tr);
    }

    public Dictionary<string, object> GetAll(bool flag)
    {
        // Returns null whatever the flag.
        return null;
    }
    public virtual void Add<Ttarget>(string k, Ttarget v)
    {
        // v as T gives null when v is not a T.
        Add(k, v as T);
    }
    protected virtual void setParamExtension(ref ISetting val)
    { }
    public override void setParams<Tresult>(Tresult val)//WWWのパラメトリック・プロパティ
    {
        // Items are only added while not yet loaded; a repeat call after loading goes straight to
        // the base.
        if (!isLoaded())
        {
            var t = 0;
            foreach (var VARIABLE in val as T[])
            {
                ISetting _ISETTING = VARIABLE as ISetting;
                setParamExtension(ref _ISETTING);
                // A null or empty index falls back to the array position. For example, the third
                // item with no index gets the key "2".
                _ISETTING.index = string.IsNullOrEmpty(_ISETTING.index) ? t.ToString() : _ISETTING.index;
                Add(_ISETTING.index, _ISETTING as T);
                t++;
            }
        }
        base.setParams(val);
    }
    void Awake()
    {
        instance = this;
        instanceCount++;
        uuid = System.Guid.NewGuid().ToString();
    }
    void Start()
    {
        // A dictionary that already has data is kept and reported as a cache hit.
        if (data.Count == 0 && isLoadable())
        {
            data.Clear();
            Load();
        }
        else
        {
            Debug.Log("use cache as '{0}'", typeof(T));
        }
    }
    public override void Load()
    {
        this.Load<T[], LoadJsons>(getApiName());
    }
    /**
	 * JSONデータの解析
	 */
    public void AddJsonData(JsonData json, string key)
    {
        T[] items = null;
        try
        {
            // A missing key and a mapping failure are handled alike: an error is logged and the
            // data stays unchanged.
            items = JsonMapper.ToObject<T[]>(json[key].ToJson());
        }
        catch (System.Exception)
        {
            Debug.LogError("AddJsonData no json key {0}", key);
            return;
        }

        Dictionary<string, T> d = new Dictionary<string, T>();

        foreach (var i in items)
        {
            ISetting _ISETTING = i as ISetting;
            // Collection stops at the first item with a null index. The items gathered before it
            // still replace data.
            if (_ISETTING.index != null)
            {
                d[_ISETTING.index] = i;
            }
            else
            {
                Debug.LogError("index is null of json key {0}", key);
                break;
            }
        }
        AddData(d);
    }
    public void AddJsonData(string json)
    {
        T[] items = null;

        try
        {
            items = JsonMapper.ToObject<T[]>(json);
        }
        catch (System.Exception e)
        {
            Debug.LogError("AddJsonData exception {0}", e);
            return;
        }
        Dictionary<string, T> d = new Dictionary<string, T>();

        foreach (var i in items)
        {
            ISetting _ISETTING = i as ISetting;
            if (_ISETTING.index != null)
            {
                d[_ISETTING.index] = i;
            }
            else
            {
                Debug.LogError("index is null of json:" + json);
                break;
            }
        }
        AddData(d);
    }
    public void AddData(Dictionary<string, T> d)
    {
        // Clearing before the swap also empties any old dictionary a caller got earlier from
        // GetAll.
        data.Clear();
        data = d;
    }
}
