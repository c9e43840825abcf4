/*
 * Shows the league points and experience earned in a battle, then animates them one after the
 * other. Initilaze caches the child widgets, hands the view to ResultController and hides it.
 * Setup fills the widgets with the profile values from before the battle. An outside NextStep call
 * then moves m_Step from None to LeaguePoint. Update starts one coroutine per step and parks the
 * state in Wait while it runs; CountUpLeaguePoint ends by setting Exp, and AnimationExpGauge ends
 * by setting End.
 */
using System.Collections;
using UnityEngine;

public class UIViewByResultPoint : UIViewBase
{
    /// <summary>
    /// The order of members matters. NextStep increments the value, so None becomes LeaguePoint,
    /// while the coroutines assign Exp and End directly.
    /// </summary>
    private enum eStep
    {
        None,
        LeaguePoint,
        Exp,
        End,
        Wait
    }

    private UILabel m_LeaguePoint;
    private UILabel m_LeaguePointDiff;
    private UILabel m_LeaguePointBonus;
    private UILabel m_PlayerLavel;
    private UISlider m_ExpGauge;
    private UILabel m_ExpBonus;
    private Animator m_LevelUpAnim;
    private eStep m_Step;

    /// <summary>
    /// Public so code outside the class can start the sequence from None; the later steps are set
    /// by the coroutines themselves.
    /// </summary>
    public void NextStep()
    {
        m_Step++;
    }

    private void Awake()
    {
        // Without a BattleUIManager the view neither sets UIObject nor registers itself.
        if (!SingletonByMonoBehaviour<BattleUIManager>.HasInstance())
        {
            return;
        }

        UIObject = gameObject;

        BattleUIManager.Instance.RegisterUI(this);
    }

    private void OnClick()
    {
        // Clicks during both animations are ignored; only once the gauge has finished does a click
        // advance the result flow.
        if (m_Step == eStep.End)
        {
            ResultController.Instance.NextStep();
        }
    }

    /// <summary>
    /// Each widget is found by a fixed hierarchy path and left null when missing. Every later use
    /// checks for null, so a missing child only skips that part of the display.
    /// </summary>
    public override void Initilaze()
    {
        Transform childTransform = transform.Find("result/league/label_point");
        if (null != childTransform)
        {
            m_LeaguePoint = childTransform.GetComponent<UILabel>();
        }

        childTransform = transform.Find("result/league/up_down/label_point");
        if (null != childTransform)
        {
            m_LeaguePointDiff = childTransform.GetComponent<UILabel>();
        }

        childTransform = transform.Find("result/league/bonus/label_point");
        if (null != childTransform)
        {
            m_LeaguePointBonus = childTransform.GetComponent<UILabel>();
        }

        childTransform = transform.Find("result/level/label_point");
        if (null != childTransform)
        {
            m_PlayerLavel = childTransform.GetComponent<UILabel>();
        }

        childTransform = transform.Find("result/level/get_point/gauge");
        if (null != childTransform)
        {
            m_ExpGauge = childTransform.GetComponent<UISlider>();
        }

        childTransform = transform.Find("result/level/bonus/label_point");
        if (null != childTransform)
        {
            m_ExpBonus = childTransform.GetComponent<UILabel>();
        }

        childTransform = transform.Find("result/level/level_up");
        if (null != childTransform)
        {
            m_LevelUpAnim = childTransform.GetComponent<Animator>();
        }

        ResultController.Instance.SetResultPoint(this);

        SetActive(false);
    }

    /// <summary>
    /// Shows the values from before the battle, so the coroutines can count from them up to the
    /// results.
    /// </summary>
    public void Setup()
    {
        if (null != m_LeaguePoint)
        {
            m_LeaguePoint.text = ParameterUserProfile.OwnerProfile.leaguePoint.ToString();
        }

        if (null != m_LeaguePointDiff)
        {
            int diff = ResultController.Instance.BattleResult.leaguePointDiff;
            // Zero and positive values get an explicit plus sign, and negatives already carry a
            // minus: 5 gives +5, 0 gives +0, -3 gives -3.
            m_LeaguePointDiff.text = string.Format("{0}{1}", diff >= 0 ? "+" : string.Empty, diff);
        }

        if (null != m_LeaguePointBonus)
        {
            int bonus = ResultController.Instance.BattleResult.scoreBonusLP;
            m_LeaguePointBonus.text = string.Format("{0}{1}", bonus >= 0 ? "+" : string.Empty, bonus);
        }

        if (null != m_PlayerLavel)
        {
            m_PlayerLavel.text = ParameterUserProfile.OwnerProfile.level.ToString();
        }

        if (null != m_ExpGauge)
        {
            // Casting to float avoids integer division; for example, 30 of 120 exp gives a gauge
            // value of 0.25.
            float exp = (float)ParameterUserProfile.OwnerProfile.exp / ParameterUserProfile.OwnerProfile.nextExp;
            m_ExpGauge.value = exp;
        }

        if (null != m_ExpBonus)
        {
            int bonus = ResultController.Instance.BattleResult.scoreBonusExp;
            m_ExpBonus.text = string.Format("{0}{1}", bonus >= 0 ? "+" : string.Empty, bonus);
        }
    }

    /// <summary>
    /// Each active step starts its coroutine once, because it switches to Wait in the same frame.
    /// </summary>
    private void Update()
    {
        switch (m_Step)
        {
            case eStep.None:
                break;

            case eStep.LeaguePoint:
                StartCoroutine(CountUpLeaguePoint());
                m_Step = eStep.Wait;
                break;

            case eStep.Exp:
                StartCoroutine(AnimationExpGauge());
                m_Step = eStep.Wait;
                break;

            case eStep.End:
                break;

            case eStep.Wait:
                break;

            default:
                break;
        }
    }

    //==================================================
    // コルーチン1個目
    //==================================================

    IEnumerator CountUpLeaguePoint()
    {
        // The change per second equals the whole change (diff plus bonus), so the count takes
        // about one second. For example, 1000 with a diff of -30 and a bonus of +10 moves down 20
        // per second to 980.
        float nowPoint = ParameterUserProfile.OwnerProfile.leaguePoint;
        float diffPoint = (float)ResultController.Instance.BattleResult.leaguePointDiff + (float)ResultController.Instance.BattleResult.scoreBonusLP;
        float resultPoint = nowPoint + diffPoint;

        // The target is clamped at zero. With 10 points and a change of -30, the count stops after
        // about a third of a second, once it reaches 0.
        if (resultPoint < 0)
        {
            resultPoint = 0;
        }

        bool isEnd = false;
        while (!isEnd)
        {
            nowPoint += diffPoint * Time.deltaTime;

            if (null != m_LeaguePoint)
            {
                m_LeaguePoint.text = ((int)nowPoint).ToString();
            }

            // The sign of the change decides which way the end test compares; a zero change ends
            // after the first frame.
            if (diffPoint >= 0)
            {
                isEnd = nowPoint >= resultPoint;
            }
            else
            {
                isEnd = nowPoint <= resultPoint;
            }

            yield return null;
        }

        // The last label shows the exact target and hides any overshoot from the final frame's
        // step.
        if (null != m_LeaguePoint)
        {
            m_LeaguePoint.text = ((int)resultPoint).ToString();
        }

        // The next Update sees Exp and starts the gauge coroutine.
        m_Step = eStep.Exp;
    }

    //==================================================
    // コルーチン2個目
    //==================================================

    IEnumerator AnimationExpGauge()
    {
        // lvUpNum is the number of levels gained. The loop runs one pass per level-up plus a final
        // pass, and lvUpCount exceeds lvUpNum only when the final fill reaches resultExp.
        int lvUpCount = 0;
        int lvUpNum = 0;
        if (ResultController.Instance.BattleResult.isLevelUp)
        {
            lvUpNum = ResultController.Instance.BattleResult.level - ParameterUserProfile.OwnerProfile.level;
        }

        float calcNowExp = ParameterUserProfile.OwnerProfile.exp;
        float calcNextExp = ParameterUserProfile.OwnerProfile.nextExp;
        float resultExp = ResultController.Instance.BattleResult.exp;
        // With no level-up the gauge fills from the current exp to the result exp. With a
        // level-up, the first pass fills up to the current threshold instead. In both cases addExp
        // is spent per second, so each pass lasts about one second.
        float addExp = resultExp - calcNowExp;
        if (lvUpNum > 0)
        {
            addExp = calcNextExp - calcNowExp;
        }

        bool isAnimPlayed = false;

        while (lvUpCount <= lvUpNum)
        {
            calcNowExp += addExp * Time.deltaTime;

            if (null != m_ExpGauge)
            {
                m_ExpGauge.value = calcNowExp / calcNextExp;
            }

            // OUT fires on the frame after IN, which closes the level-up animation played on the
            // previous frame.
            if (isAnimPlayed)
            {
                if (null != m_LevelUpAnim)
                {
                    m_LevelUpAnim.ResetTrigger("IN");
                    m_LevelUpAnim.ResetTrigger("OUT");
                    m_LevelUpAnim.SetTrigger("OUT");
                    isAnimPlayed = false;
                }
            }

            // For example, level 5 with 80/100 exp and a result of level 6 with 30 exp: the first
            // pass adds 20 per second up to 100. The gauge then resets to 0, shows 6, takes level
            // 7's needExp as the threshold and, with no levels left, sets addExp to 30.
            if (calcNowExp >= calcNextExp && lvUpCount < lvUpNum)
            {
                // レベルアップ

                lvUpCount++;
                calcNowExp = 0;
                int nowLv = ParameterUserProfile.OwnerProfile.level + lvUpCount;
                if (null != m_PlayerLavel)
                {
                    m_PlayerLavel.text = nowLv.ToString();
                }
                
                // When the next level's master data is missing or its needExp is not positive, the
                // threshold stays 0.
                calcNextExp = 0;
                MstPlayerLevel mstLevelData = MstPlayerLevelGetter.GetPlayerLevel(nowLv + 1);
                if (mstLevelData != null && mstLevelData.needExp > 0) 
                {
					calcNextExp = mstLevelData.needExp;
				}

                addExp = resultExp;
                // Intermediate levels fill their whole threshold in one pass; the last level fills
                // only up to the result exp.
                if (lvUpCount < lvUpNum)
                {
                    addExp = calcNextExp;
                }

                if (null != m_LevelUpAnim)
                {
                    m_LevelUpAnim.ResetTrigger("IN");
                    m_LevelUpAnim.ResetTrigger("OUT");
                    m_LevelUpAnim.SetTrigger("IN");
                    isAnimPlayed = true;
                }
            }
            else if (lvUpCount >= lvUpNum && calcNowExp >= resultExp)
            {
                // 演出終了

                lvUpCount++;
            }

            yield return null;
        }

        // The final values come from the battle result, so the gauge and the level end exact
        // whatever the frame steps were.
        if (null != m_ExpGauge)
        {
            m_ExpGauge.value = resultExp / ResultController.Instance.BattleResult.nextExp;
        }

        if (null != m_PlayerLavel)
        {
			m_PlayerLavel.text = ResultController.Instance.BattleResult.level.ToString();
        }

        m_Step = eStep.End;
    }
}
