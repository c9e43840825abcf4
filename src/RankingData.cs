/*
 * A ranking reply: the user's own rank and a list of ranked entries with id, name, point total and
 * title.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RankingData : ISetting
{
    public int userRank;

    public List<RankingUserData> rankingUserDataList;
}

public class RankingUserData {
    public string gameuserId;
    public int    rank;
    public int    inventoryId;
    public ulong point;
    public string name;
    public int    titleId;
}
