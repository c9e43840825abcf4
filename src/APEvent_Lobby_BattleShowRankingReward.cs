/*
 * Forwards the reward screen's total, ranking and all selections to the matching display calls on
 * the RankingRewardSetting singleton.
 */
using UnityEngine;

public class APEvent_Lobby_BattleShowRankingReward : APEvent_Lobby_ChildBase
{
    public void Event_Select_ShowReward_Total()
    {
        SingletonByMonoBehaviour<RankingRewardSetting>.Instance.ShowReward_Total();
    }

    public void Event_Select_ShowReward_Ranking()
    {
        SingletonByMonoBehaviour<RankingRewardSetting>.Instance.ShowReward_Ranking();
    }

    public void Event_Select_ShowReward_All()
    {
        SingletonByMonoBehaviour<RankingRewardSetting>.Instance.ShowReward_All();
    }
}
