/*
 * Pairs an empty JSON type with a serializable setting holding a mission type and clear count.
 */
using LitJson;
using UnityEngine;


public class JsonData_SetMissionData : JsonData
{

}

[System.Serializable]
public class SetMissionData : ISetting
{
    public int type { // ミッション種別
        get;
        set;
    }

    public int clearCount { // 条件クリア
        get;
        set;
    }
}
