/*
 * Declares an empty present box JSON type, a category/item/count record, and an empty getter typed
 * over the box and PresentBoxData.
 */
using UnityEngine;
using LitJson;

// プレゼントボックス
public class JsonData_PresentBox : JsonData
{
}

public class PresentData
{
    public int category {
        get;
        set;
    }

    public int itemId {
        get;
        set;
    }

    public int count {
        get;
        set;
    }
}

public class PresentBoxGetter : ISettingGetter<JsonData_PresentBox, PresentBoxData>
{
}
