/*
 * Runs co-op battle flow each frame during the main battle phase in three stages. The first frame
 * collects both teams' general-type build points and resets the build counts. The next frame sizes
 * the general slot arrays if they are missing. After that, every frame checks the victory
 * condition and, offline or on the host, builds generals one at a time as the remaining time
 * passes thresholds from BattleConfig. Build counts are shared with peers through CoopMode sync
 * messages. AddGeneralCore fills slots and counts arrivals, and the general-destruction check uses
 * these; the all-base mode counts bases instead.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 協力戦を管理.
/// </summary>
public class CoopModeManager : SingletonByMonoBehaviour<CoopModeManager>
{
    /// <summary>
    /// 共和軍の総大将.
    /// </summary>
    [SerializeField]
    private GeneralCore[] _RepublicGenerals;

    /// <summary>
    /// 帝国軍の総大将.
    /// </summary>
    [SerializeField]
    private GeneralCore[] _EmpireGenerals;

    /// <summary>
    /// 共和軍の建造地点.
    /// </summary>
    private BuildPoint[] _RepublicBuildPoint;

    /// <summary>
    /// 共和軍の被建造済み数.
    /// </summary>
    private int _RepublicBuildCount;

    /// <summary>
    /// 共和軍の到着した数.
    /// </summary>
    private int _RepublicTelmerioArrival;

    /// <summary>
    /// 帝国軍の建造地点.
    /// </summary>
    private BuildPoint[] _EmpireBuildPoint;

    /// <summary>
    /// 帝国軍の被建造済み数.
    /// </summary>
    private int _EmpireBuildCount;

    /// <summary>
    /// 帝国軍の到着した数.
    /// </summary>
    private int _EmpireTelmerioArrivel;

    /// <summary>
    /// 勝敗判定の前提条件が満たされたか.
    /// </summary>
    private bool _Precondition;

    /// <summary>
    /// 勝敗判定.
    /// </summary>
    /// <returns>判定できるならtrue</returns>
    private bool CheckVictoyCondition()
    {
        // Only DestoryOfGeneralUnit and DestoryOfALLBase can settle the battle here. Normal and
        // DestoryOfMasterBase always return false.
        switch (SingletonByMonoBehaviour<BattleConfig>.Instance.Judgment)
        {
            case BattleConfig.JudgementType.Normal:
                //ホームベースの襲撃
                //ミッション達成条件 
                return false;
            case BattleConfig.JudgementType.DestoryOfMasterBase:
                //支配エリアの制覇
                //ミッション達成条件 
                return false;
            case BattleConfig.JudgementType.DestoryOfGeneralUnit:
                //ミッションで定めた総大将機の撃破
                //ミッション達成条件 
                if (!_Precondition)
                {
                    // Destruction is judged only after every hostile slot has been filled. For
                    // example, with 2 slots and 2 arrivals the precondition is set, but this frame
                    // still returns false, so the check starts on the next frame.
                    if (IsArrivalGeneral(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam))
                    {
                        _Precondition = true;
                    }
                    return false;
                }

                // Any registered hostile general without chr flag 2 keeps the battle going.
                if (IsSurvivalGeneral(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam))
                {
                    return false;
                }

                // The player's own team is recorded as winner before BattleSettled. Returning true
                // makes Update stop for this frame, so no build happens.
                SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.GeneralUnitDestory;
                SingletonByMonoBehaviour<BattleScoreManager>.Instance.WinnerTeam = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;

                SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();
                return true;
            case BattleConfig.JudgementType.DestoryOfALLBase:
                //ミッションで定めたすべての建造物を倒せば終了
                //ミッション達成条件 
                if (SystemBase<BaseController>.Instance == null)
                {
                    // Without a BaseController the check waits.
                    return false;
                }

                // Keeps only non-null hostile entries of type Base. The Where is lazy, so each
                // Count re-filters the current list.
                var baseList = SystemBase<BaseController>.Instance.GetBaseList(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam).Where((BaseCommon b) =>
                {
                    return b != null && b.BuildType == BaseController.eBuildType.Base;
                });
                if (!_Precondition)
                {
                    // The precondition is met once the number of hostile bases equals the number
                    // of hostile Base build points. For example, 3 points and 3 bases sets it, and
                    // this frame still returns false.
                    var bpList = SystemBase<BuildPointController>.Instance.GetBuildPointList(SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.HostileTeam).Where((BuildPoint b) =>
                    {
                        return b.BuildType == BaseController.eBuildType.Base;
                    });
                    if (baseList.Count() == bpList.Count())
                    {
                        _Precondition = true;
                    }
                    return false;
                }

                // After the precondition, any remaining base keeps the battle going; zero bases
                // means the player's team wins.
                if (baseList != null && baseList.Count() > 0)
                {
                    return false;
                }

                SingletonByMonoBehaviour<BattleScoreManager>.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.DestoryBaseAll;
                SingletonByMonoBehaviour<BattleScoreManager>.Instance.WinnerTeam = SingletonByMonoBehaviour<ObjectPlayer>.Instance.PlayableChar.OwnTeam;

                SingletonByMonoBehaviour<BattleSystemManager>.Instance.BattleSettled();
                return true;
        }
        // Any other judgement value never ends the battle here.
        return false;
    }

    /// <summary>
    /// 生成処理.
    /// </summary>
    /// <returns>処理できたかどうか</returns>
    /// <param name="team">どちらのチームの生成を行うか.</param>
    /// <param name="buildPoint">生成地点.</param>
    /// <param name="buildCount">生成地点の前回生成済みのカウント.</param>
    private bool BuildGeneral(ChrDefine.UnitTeam team, BuildPoint[] buildPoint, int buildCount)
    {
        // buildCount is the index of the next general to build. It indexes the timing array, the
        // route array and the build points together.
        float[] timing = SingletonByMonoBehaviour<BattleConfig>.Instance.GetGeneralBornTiming(team);
        int[] marchRouteId = SingletonByMonoBehaviour<BattleConfig>.Instance.GetMarchRouteId(team);

        //生成可能な残りの地点がないとき
        if (timing.Count() <= buildCount)
        {
            return false;
        }

        if (buildPoint.Count() <= buildCount)
        {
            return false;
        }

        //指定生成時間よりも短いとき＊＊かつ＊＊まだ生成地点から建造されていないとき
        if (SingletonByMonoBehaviour<TimeController>.Instance.RemainingTime < timing[buildCount] && !buildPoint[buildCount].IsBuild)
        {
            // Example: with timing {300, 120} and buildCount 0, a remaining time of 299.5 builds
            // point 0. A point that is already built returns false, so the count does not advance.
            int routeId = marchRouteId[buildCount];

            //もし無限指定の場合
            if (routeId == 0)
            {
                // A route of 0 is passed on as -999.
                routeId = -999;
            }

            //建造
            buildPoint[buildCount].ExecuteBuild(0, routeId, true, 12f);
            // True tells Update to advance this team's count and send it to peers.
            return true;
        }
        return false;
    }

    /// <summary>
    /// 登録してある総大将が生きているか判定.
    /// </summary>
    /// <returns>誰か１体でも生きているならtrue.</returns>
    /// <param name="team">どこのチームの判定を行うか.</param>
    private bool IsSurvivalGeneral(ChrDefine.UnitTeam team)
    {
        // Every team other than Empire is checked against the Republic array. A null array returns
        // false, which reads as no survivors.
        if (team == ChrDefine.UnitTeam.Empire)
        {
            if (_EmpireGenerals == null)
            {
                return false;
            }

            for (int i = 0; i < _EmpireGenerals.Length; i++)
            {
                // Empty slots (no general registered yet) and generals with flag 2 are skipped, so
                // only a live registered general returns true.
                if (_EmpireGenerals[i] == null)
                {
                    continue;
                }

                if (_EmpireGenerals[i].CheckChrFlag(2u))
                {
                    continue;
                }

                return true;
            }
        }
        else
        {
            if (_RepublicGenerals == null)
            {
                return false;
            }

            for (int i = 0; i < _RepublicGenerals.Length; i++)
            {
                if (_RepublicGenerals[i] == null)
                {
                    continue;
                }

                if (_RepublicGenerals[i].CheckChrFlag(2u))
                {
                    continue;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 登録してある総大将が全て到着しているか判定.
    /// </summary>
    /// <returns>全員到着している場合はtrue.</returns>
    /// <param name="team">どこのチームの判定を行うか.</param>
    private bool IsArrivalGeneral(ChrDefine.UnitTeam team)
    {
        switch (team)
        {
            case ChrDefine.UnitTeam.Republic:
                // Arrivals are compared with the slot count. AddGeneralCore counts only when it
                // fills an empty slot, so this becomes true once every slot is filled. Teams other
                // than these two return false.
                return _RepublicTelmerioArrival >= _RepublicGenerals.Length;
            case ChrDefine.UnitTeam.Empire:
                return _EmpireTelmerioArrivel >= _EmpireGenerals.Length;
        }

        return false;
    }

    /// <summary>
    /// 同期データを送る.
    /// </summary>
    /// <param name="team">どっちのチームのデータを送るか.</param>
    private void InternalCall_SendData(ChrDefine.UnitTeam team)
    {
        // The message is "team|count". For example, Republic after its first build sends its team
        // number, then "|1".
        System.Text.StringBuilder dataBuilder = new System.Text.StringBuilder();
        dataBuilder.Append((int)team).Append("|");

        if (team == ChrDefine.UnitTeam.Empire)
        {
            dataBuilder.Append(_EmpireBuildCount);
        }
        else
        {
            dataBuilder.Append(_RepublicBuildCount);
        }

        PhotonController.Instance.SendSyncData(PhotonSyncDataType.CoopMode, dataBuilder.ToString());
    }

    /// <summary>
    /// 同期データを受け取る.
    /// </summary>
    /// <param name="parameter">割合を受け取る.</param>
    private void InternalCall_ReceiveData(string[] parameter)
    {
        // Index 0 is skipped; the team is at 1 and the count at 2, matching InternalCall_SendData.
        // Only the named team's count is overwritten.
        int index = 1;

        ChrDefine.UnitTeam team = (ChrDefine.UnitTeam)int.Parse(parameter[index++]);
        if (team == ChrDefine.UnitTeam.Empire)
        {
            _EmpireBuildCount = int.Parse(parameter[index++]);
        }
        else
        {
            _RepublicBuildCount = int.Parse(parameter[index++]);
        }
    }

    /// <summary>
    /// フレームごとの更新処理.
    /// </summary>
    void Update()
    {
        if (BattleProcessController.IsBattleMain == false)
        {
            return;
        }

        if (_EmpireBuildPoint == null || _RepublicBuildPoint == null)
        {
            // The first stage runs while either array is null. It fetches only General-type
            // points, resets both counts and registers the receive callback, and it does not
            // repeat once both arrays are set.
            _EmpireBuildPoint = SystemBase<BuildPointController>.Instance.GetBuildPointList_E().Where((BuildPoint c) =>
            {
                return c.BuildType == BaseController.eBuildType.General;
            }).ToArray();
            _EmpireBuildCount = 0;

            _RepublicBuildPoint = SystemBase<BuildPointController>.Instance.GetBuildPointList_R().Where((BuildPoint c) =>
            {
                return c.BuildType == BaseController.eBuildType.General;
            }).ToArray();
            _RepublicBuildCount = 0;

            PhotonController.Instance.SetReceiveDataCallback(PhotonSyncDataType.CoopMode, InternalCall_ReceiveData);
        }
        else
        if (_RepublicGenerals == null || _EmpireGenerals == null)
        {
            // The slot arrays are sized to the build point counts, so one slot exists per general
            // build point.
            _RepublicGenerals = new GeneralCore[_RepublicBuildPoint.Length];
            _EmpireGenerals = new GeneralCore[_EmpireBuildPoint.Length];
        }
        else
        {
            //勝敗判定
            if (CheckVictoyCondition())
            {
                // Once the battle is settled, no further generals are built.
                return;
            }

            //オフラインの場合もしくはホストの場合のみ建造を行う
            if (PhotonController.IsOnline == true && PhotonController.IsHost == false)
            {
                // Building runs only offline or on the host. Other peers only receive counts.
                return;
            }

            //共和軍の生成処理.
            if (BuildGeneral(ChrDefine.UnitTeam.Republic, _RepublicBuildPoint, _RepublicBuildCount))
            {
                // The count advances and is sent only when a build started, so each team builds at
                // most one general per frame.
                _RepublicBuildCount++;
                InternalCall_SendData(ChrDefine.UnitTeam.Republic);
            }

            //帝国軍の生成処理.
            if (BuildGeneral(ChrDefine.UnitTeam.Empire, _EmpireBuildPoint, _EmpireBuildCount))
            {
                _EmpireBuildCount++;
                InternalCall_SendData(ChrDefine.UnitTeam.Empire);
            }
        }
    }

    /// <summary>
    /// 現存する総大将を登録.
    /// </summary>
    /// <param name="core">追加する総大将のGeneralCore.</param>
    public void AddGeneralCore(GeneralCore core)
    {
        if (core == null)
        {
            // Null is ignored and changes no counts.
            return;
        }

        // Any team other than Republic goes to the Empire slots.
        if (core.OwnTeam == ChrDefine.UnitTeam.Republic)
        {
            for (int i = 0; i < _RepublicGenerals.Length; i++)
            {
                if (_RepublicGenerals[i] != null)
                {
                    continue;
                }
                // The first empty slot is filled and counted as an arrival. If every slot is full,
                // the core is neither stored nor counted.
                _RepublicGenerals[i] = core;
                _RepublicTelmerioArrival += 1;
                return;
            }
        }
        else
        {
            for (int i = 0; i < _EmpireGenerals.Length; i++)
            {
                if (_EmpireGenerals[i] != null)
                {
                    continue;
                }

                _EmpireGenerals[i] = core;
                _EmpireTelmerioArrivel += 1;
                return;
            }
        }
    }

    /// <summary>
    /// ゲーム中ボスとして出てくる総大将を手に入れる.
    /// </summary>
    /// <returns>config.Judgement == DestoryOfGeneralUnit で設定された総大将.</returns>
    public GeneralCore[] GetAllGeneralCore()
    {
        // Republic slots come first, then Empire. Empty slots appear as null entries.
        return _RepublicGenerals.Concat(_EmpireGenerals).ToArray();
    }
}
