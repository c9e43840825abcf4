/*
 * Forwards the ranking screen's Top 20 and near-rank selections to the RankingSetting singleton.
 */
using UnityEngine;

public class APEvent_Lobby_BattleShowRanking : APEvent_Lobby_ChildBase
{
    public void Event_Select_ShowRanking_Top20()
    {
        SingletonByMonoBehaviour<RankingSetting>.Instance.ShowRanking_Top20();
    }

    public void Event_Select_ShowRanking_Near()
    {
        SingletonByMonoBehaviour<RankingSetting>.Instance.ShowRanking_Near();
    }
}
