/*
 * Event rewards grouped three ways, each entry a condition, cleared flag, item category, item id
 * and count.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RewardInfoData : ISetting
{
    public List<RewardInfo> userRewardDataList;
    public List<RewardInfo> rankingRewardDataList;
    public List<RewardInfo> totalRewardDataList;
}

public class RewardInfo
{
    public string conditions { get; set; }
    public bool cleared { get; set; }
    public int category { get; set; }
    public int itemId { get; set; }
    public int count { get; set; }
}
