/*
 * Keeps an ordered list of stamp entries with range-checked lookup, and refills a shared static
 * tips dictionary when tips data loads; the JSON and sheet subclasses only add empty constructors.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class BonusData : MonoBehaviour
{
    public List<StampData> stamp_list;

    public BonusData()
    {
        // Starts empty so Add and Get work before any stamp arrives.
        this.stamp_list = new List<StampData>();
    }

    public void Add(StampData stamp)
    {
        this.stamp_list.Add(stamp);
    }

    public void Clear()
    {
        this.stamp_list.Clear();
    }

    public StampData Get(int number)
    {
        // Out-of-range indexes return null instead of throwing; with three stamps, Get(3) and
        // Get(-1) both give null.
        if (number < 0 || this.stamp_list.Count <= number)
        {
            return null;
        }

        return this.stamp_list[number];
    }
}

public class JsonData_GetEventLoginBonus:JsonData
{
    public JsonData_GetEventLoginBonus()
    {
    }
}

public class JsonData_GetLoginBonus : JsonData
{
    public JsonData_GetLoginBonus()
    {
    }
}

[System.Serializable]
public class EventLoginBonusSheet:LoginBonusSheet
{
    public EventLoginBonusSheet()
    {
    }
}

public class LoadJsons_TipsData:ILoadJsonUserDefault<TipsData>
{
    public static Dictionary<string, TipsData> tips = new Dictionary<string, TipsData>();

    public override void OnLoad()
    {
        // Replaces the whole dictionary before the base load runs, so later reads see only this
        // load's entries, not a merge with earlier ones.
        tips = this.GetAll();
        base.OnLoad();
    }
}

[System.Serializable]
public class StampData:PrizeData
{
    public StampData()
    {
    }

    public int stamp
    {
        get;
        set;
    }

    /// <summary>
    /// True when the master table of the prize's category has its item, so its icon and name
    /// can be built.
    /// </summary>
    public bool isValid()
    {
        return getMstItem<object>() != null;
    }
}
