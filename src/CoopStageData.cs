/*
 * Describes one co-op stage: its name and image, separate rule ids for easy and hard play, an
 * event flag, and EventSubdueData with user and total points, event id, type and battle point
 * cost.
 */
using System;

[Serializable]
public class CoopStageData : ISetting
{
    public string stageName;
    public string stageImg;
    public int ruleIdEasy;
    public int ruleIdHard;
    public bool isEvent;
    public EventSubdueData eventSubdueData;
}

[Serializable]
public class EventSubdueData
{
    public int userPoint;
    public int totalPoint;
    public int eventId;
    public int eventType;
    public int use_battle_point;
}
