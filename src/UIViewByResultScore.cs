/*
 * Shows the player's own battle scores in six categories, plus the top three names and scores of
 * each, taken from ResultController.Instance.BattleScore. Initilaze finds every label by path,
 * presets it to a dash, builds one ScoreLabel per rank, hands the view to ResultController and
 * hides it. Setup writes the player's own row first, then sorts each ranking list in place and
 * fills the rank rows by index. Entries tied to the owner profile are wrapped in a yellow color
 * tag. Any click forwards to ResultController.NextStep.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIViewByResultScore : UIViewBase
{
    /// <summary>
    /// One set of labels per row. The own-score row uses only the score fields, while the rank rows
    /// also fill the name fields.
    /// </summary>
    [Serializable]
    public class ScoreLabel
    {
        public UILabel m_Kill;
        public UILabel m_Death;
        public UILabel m_Damage;
        public UILabel m_SmallKill;
        public UILabel m_SmallSupport;
        public UILabel m_FriendSupport;
        public UILabel m_KillName;
        public UILabel m_DeathName;
        public UILabel m_DamageName;
        public UILabel m_SmallKillName;
        public UILabel m_SmallSupportName;
        public UILabel m_FriendSupportName;
    }

    private ScoreLabel m_MyScoreLabel = new ScoreLabel();
    /// <summary>
    /// Index 0 is first place, matching the order of the ranking lists after sorting.
    /// </summary>
    private List<ScoreLabel> m_RankingScoreLabel = new List<ScoreLabel>();

    private void Awake()
    {
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject;

        BattleUIManager.Instance.RegisterUI(this);
    }

    private void OnClick()
    {
        ResultController.Instance.NextStep();
    }

    public override void Initilaze()
    {
        m_MyScoreLabel.m_Kill = GetLabel("result/kill/label_score", "-");
        m_MyScoreLabel.m_Death = GetLabel("result/death/label_score", "-");
        m_MyScoreLabel.m_Damage = GetLabel("result/damage/label_score", "-");
        m_MyScoreLabel.m_SmallKill = GetLabel("result/small_kill/label_score", "-");
        m_MyScoreLabel.m_SmallSupport = GetLabel("result/small_support/label_score", "-");
        m_MyScoreLabel.m_FriendSupport = GetLabel("result/friend_support/label_score", "-");

        // Each rank's labels sit under a sub-node in every category; for example,
        // result/kill/2nd/label_score holds the second-place kill score. The ranks.Length check
        // keeps MaxRank from indexing past the array.
        string[] ranks = { "1st/", "2nd/", "3rd/" };
        const int MaxRank = 3;

        for (int i = 0; i < MaxRank; ++i)
        {
            if (i >= ranks.Length)
            {
                continue;
            }

            ScoreLabel sl = new ScoreLabel();
            sl.m_Kill = GetLabel("result/kill/" + ranks[i] + "label_score", "-");
            sl.m_Death = GetLabel("result/death/" + ranks[i] + "label_score", "-");
            sl.m_Damage = GetLabel("result/damage/" + ranks[i] + "label_score", "-");
            sl.m_SmallKill = GetLabel("result/small_kill/" + ranks[i] + "label_score", "-");
            sl.m_SmallSupport = GetLabel("result/small_support/" + ranks[i] + "label_score", "-");
            sl.m_FriendSupport = GetLabel("result/friend_support/" + ranks[i] + "label_score", "-");

            sl.m_KillName = GetLabel("result/kill/" + ranks[i] + "label_name", "-");
            sl.m_DeathName = GetLabel("result/death/" + ranks[i] + "label_name", "-");
            sl.m_DamageName = GetLabel("result/damage/" + ranks[i] + "label_name", "-");
            sl.m_SmallKillName = GetLabel("result/small_kill/" + ranks[i] + "label_name", "-");
            sl.m_SmallSupportName = GetLabel("result/small_support/" + ranks[i] + "label_name", "-");
            sl.m_FriendSupportName = GetLabel("result/friend_support/" + ranks[i] + "label_name", "-");

            m_RankingScoreLabel.Add(sl);
        }

        ResultController.Instance.SetResultScore(this);

        SetActive(false);
    }

    /// <summary>
    /// Returns the UILabel at the path, or null when the child or component is missing. A non-empty
    /// initText is written into the label, so entries left unfilled keep showing the placeholder.
    /// </summary>
    UILabel GetLabel(string path, string initText = "")
    {
        Transform childTransform = transform.Find(path);
        if (null != childTransform)
        {
            var label = childTransform.GetComponent<UILabel>();
            if (null != label && !string.IsNullOrEmpty(initText))
            {
                label.text = initText;
            }

            return label;
        }
        else
        {
            return null;
        }
    }

    public void Setup()
    {
        SetupMyScore();
        SetupRanking();
    }

    /// <summary>
    /// With no score data or no own data it returns without touching the labels, which keep the
    /// dashes from Initilaze.
    /// </summary>
    void SetupMyScore()
    {
        BattleScoreData scoreData = ResultController.Instance.BattleScore;
        if (scoreData == null)
        {
            return;
        }

        if (scoreData.myData == null)
        {
            return;
        }

        if (null != m_MyScoreLabel.m_Kill)
        {
            // The own value is highlighted when the player appears anywhere in that category's
            // ranking list; its size plays no part.
            m_MyScoreLabel.m_Kill.text = GetColorStrIfRankIn(scoreData.myData.kill.ToString(), scoreData.killList);
        }

        if (null != m_MyScoreLabel.m_Death)
        {
            m_MyScoreLabel.m_Death.text = GetColorStrIfRankIn(scoreData.myData.death.ToString(), scoreData.deathList);
        }

        if (null != m_MyScoreLabel.m_Damage)
        {
            m_MyScoreLabel.m_Damage.text = GetColorStrIfRankIn(scoreData.myData.damage.ToString(), scoreData.damageList);
        }

        if (null != m_MyScoreLabel.m_SmallKill)
        {
            m_MyScoreLabel.m_SmallKill.text = GetColorStrIfRankIn(scoreData.myData.s_kill.ToString(), scoreData.sKillList);
        }

        if (null != m_MyScoreLabel.m_SmallSupport)
        {
            // Support values are times, shown as minutes and seconds.
            m_MyScoreLabel.m_SmallSupport.text = GetColorStrIfRankIn(GetMinuteStr(scoreData.myData.s_support), scoreData.sSupportList);
        }

        if (null != m_MyScoreLabel.m_FriendSupport)
        {
            m_MyScoreLabel.m_FriendSupport.text = GetColorStrIfRankIn(GetMinuteStr(scoreData.myData.p_support), scoreData.pSupportList);
        }
    }

    void SetupRanking()
    {
        BattleScoreData scoreData = ResultController.Instance.BattleScore;
        if (scoreData == null)
        {
            return;
        }

        // 各ランキングリストをソートする
        SortRankingDataList(scoreData.killList);
        SortRankingDataList(scoreData.deathList);
        SortRankingDataList(scoreData.damageList);
        SortRankingDataList(scoreData.sKillList);
        SortRankingDataList(scoreData.sSupportList);
        SortRankingDataList(scoreData.pSupportList);

        // Row i shows entry i of each sorted list. Categories with fewer entries, or with a null
        // list, leave their remaining rows at the dash.
        for (int i = 0; i < m_RankingScoreLabel.Count; i++)
        {
            ScoreLabel sl = m_RankingScoreLabel[i];
            if (sl == null)
            {
                continue;
            }

            if (scoreData.killList != null && i < scoreData.killList.Count)
            {
                BattleScoreRankingData data = scoreData.killList[i];
                if (data != null)
                {
                    if (null != sl.m_Kill)
                    {
                        sl.m_Kill.text = GetColorStrIfMyScore(data.score.ToString(), data.gameuserId);
                    }
                    if (null != sl.m_KillName)
                    {
                        sl.m_KillName.text = GetColorStrIfMyScore(data.nickname, data.gameuserId);
                    }
                }
            }

            if (scoreData.deathList != null && i < scoreData.deathList.Count)
            {
                BattleScoreRankingData data = scoreData.deathList[i];
                if (data != null)
                {
                    if (null != sl.m_Death)
                    {
                        sl.m_Death.text = GetColorStrIfMyScore(data.score.ToString(), data.gameuserId);
                    }
                    if (null != sl.m_DeathName)
                    {
                        sl.m_DeathName.text = GetColorStrIfMyScore(data.nickname, data.gameuserId);
                    }
                }
            }

            if (scoreData.damageList != null && i < scoreData.damageList.Count)
            {
                BattleScoreRankingData data = scoreData.damageList[i];
                if (data != null)
                {
                    if (null != sl.m_Damage)
                    {
                        sl.m_Damage.text = GetColorStrIfMyScore(data.score.ToString(), data.gameuserId);
                    }
                    if (null != sl.m_DamageName)
                    {
                        sl.m_DamageName.text = GetColorStrIfMyScore(data.nickname, data.gameuserId);
                    }
                }
            }

            if (scoreData.sKillList != null && i < scoreData.sKillList.Count)
            {
                BattleScoreRankingData data = scoreData.sKillList[i];
                if (data != null)
                {
                    if (null != sl.m_SmallKill)
                    {
                        sl.m_SmallKill.text = GetColorStrIfMyScore(data.score.ToString(), data.gameuserId);
                    }
                    if (null != sl.m_SmallKillName)
                    {
                        sl.m_SmallKillName.text = GetColorStrIfMyScore(data.nickname, data.gameuserId);
                    }
                }
            }

            if (scoreData.sSupportList != null && i < scoreData.sSupportList.Count)
            {
                BattleScoreRankingData data = scoreData.sSupportList[i];
                if (data != null)
                {
                    if (null != sl.m_SmallSupport)
                    {
                        // Rank entries pass through the same time formatting as the player's own
                        // support values.
                        sl.m_SmallSupport.text = GetColorStrIfMyScore(GetMinuteStr(data.score), data.gameuserId);
                    }
                    if (null != sl.m_SmallSupportName)
                    {
                        sl.m_SmallSupportName.text = GetColorStrIfMyScore(data.nickname, data.gameuserId);
                    }
                }
            }

            if (scoreData.pSupportList != null && i < scoreData.pSupportList.Count)
            {
                BattleScoreRankingData data = scoreData.pSupportList[i];
                if (data != null)
                {
                    if (null != sl.m_FriendSupport)
                    {
                        sl.m_FriendSupport.text = GetColorStrIfMyScore(GetMinuteStr(data.score), data.gameuserId);
                    }
                    if (null != sl.m_FriendSupportName)
                    {
                        sl.m_FriendSupportName.text = GetColorStrIfMyScore(data.nickname, data.gameuserId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null list is left alone. Otherwise entries are ordered by rank ascending, and on a tie the
    /// owner's entry goes first: two entries at rank 3 put the owner's before the other's. Other
    /// ties have no set order, because List.Sort is unstable.
    /// </summary>
    void SortRankingDataList(List<BattleScoreRankingData> list)
    {
        if (list == null)
        {
            return;
        }

        list.Sort(delegate(BattleScoreRankingData a, BattleScoreRankingData b)
        {
            return (a.rank == b.rank) ? ((a.gameuserId == ParameterUserProfile.OwnerProfile.gameuserId) ? -1 : ((b.gameuserId == ParameterUserProfile.OwnerProfile.gameuserId) ? 1 : 0)) : a.rank - b.rank;
        });
    }

    /// <summary>
    /// Treats the value as seconds: 125 becomes 2 minutes and 5 seconds, each padded to two digits.
    /// Negative values show a dash.
    /// </summary>
    string GetMinuteStr(int time)
    {
        if (time < 0)
        {
            return "-";
        }

        int m = time / 60;
        int s = time % 60;
        return StringExtension.Replacement("{0:00} : {1:00}", new object[] { m, s });
    }

    /// <summary>
    /// The entry is matched to the owner by gameuserId, and a match gets the yellow color tag.
    /// </summary>
    string GetColorStrIfMyScore(string str, string gameUserId)
    {
        if (gameUserId == ParameterUserProfile.OwnerProfile.gameuserId)
        {
            return StringExtension.Replacement("[FFFF00]{0}[-]", new object[] { str });
        }

        return str;
    }

    string GetColorStrIfRankIn(string str, List<BattleScoreRankingData> rankingList)
    {
        if (IsMyScoreRankIn(rankingList))
        {
            return StringExtension.Replacement("[FFFF00]{0}[-]", new object[] { str });
        }

        return str;
    }

    /// <summary>
    /// Linear search by gameuserId. A null list counts as not ranked, as does an empty one.
    /// </summary>
    bool IsMyScoreRankIn(List<BattleScoreRankingData> rankingList)
    {
        if (rankingList == null)
        {
            return false;
        }

        for (int i = 0; i < rankingList.Count; i++)
        {
            if (rankingList[i].gameuserId == ParameterUserProfile.OwnerProfile.gameuserId)
            {
                return true;
            }
        }
        return false;
    }
}
