/*
 * Holds a battle score response, used as the row type for LoadJsons_GetBattleScore. MyBattleScore
 * carries the player's own six counters. Each category (kills, deaths, damage and the three kill
 * and support scores) has its own ranking list of user id, nickname, rank and score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BattleScoreData : ISetting
{
    public MyBattleScore myData;
    public List<BattleScoreRankingData> killList;
    public List<BattleScoreRankingData> deathList;
    public List<BattleScoreRankingData> damageList;
    public List<BattleScoreRankingData> sKillList;
    public List<BattleScoreRankingData> sSupportList;
    public List<BattleScoreRankingData> pSupportList;
}

[Serializable]
public class MyBattleScore
{
    public int kill;
    public int death;
    public int damage;
    public int s_kill;
    public int s_support;
    public int p_support;
}

[Serializable]
public class BattleScoreRankingData
{
    public string gameuserId;
    public string nickname;
    public int rank;
    public int score;
}
