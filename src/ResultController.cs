/*
 * Drives the post-battle result screen as a per-frame state machine over ResultStep. View
 * components register themselves through the Set* methods, SetUpResultParam or
 * SetUpTutorialResultParam supplies the battle data, and Initialize prepares the views and starts
 * at Result. From Result through Close, steps that wait for the player stay put until an outside
 * caller uses NextStep, while Update moves on by itself from steps that only switch views. After
 * Close, Update alone walks the league rank-change display, driven by touches and view state, and
 * Finish clears the Quebox collection and returns to home. Non-coop results are also appended to
 * the saved battle log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// リザルトシーンのコントローラークラス
/// </summary>
public class ResultController : SingletonByMonoBehaviour<ResultController>
{
    /// <summary>
    /// リザルトシーンの進行ステップ
    /// </summary>
    public enum ResultStep
    {
        /// <summary>
        /// NextStep advances by enum order, so the order of these members is the order the manually
        /// advanced steps play in; reordering them changes the flow.
        /// </summary>
        Init,                   //初期化
        Window,                 //ウィンドウ表示

        Result,                 //勝敗表示初期化
        Score,                  //スコア表示

        Point,                  //ExpPoint, RarePoint表示初期化
        PointWait,              //演出待ち
        LevelUp,                //レベルアップ表示

        LevelUpWait,            //演出待ち

        Reward,                 //報酬表示
        Close,                  //終了

        LeagueCheck,            //リーグ表示更新の必要の有無のチェック

        League,                 //リーグ表示
        Emblem,                 //エンブレムアニメ

        FirstRankUp,            //初回ランク昇格

        LeagueCompensation,     //リーグ報酬表示

        LeagueEmblemCloseWait,          //リーグエンブレムが表示されるのを待つ
        LeagueCloseWait,                //リーグ表示が閉じられるのを待つ
        FirstRankUpCloseWait,   //ランク昇格演出が表示されるのを待つ
        Finish,                 //完了
    }

    /// <summary>
    /// リザルトステップ
    /// </summary>
    public ResultStep NowResultStep;

    /// <summary>
    /// リザルトビュー
    /// </summary>
    private UIViewByResultView Result_View;

    /// <summary>
    /// スコアビュー
    /// </summary>
    private UIViewByResultScore Result_Score;

    /// <summary>
    /// EXP/RarePointビュー
    /// </summary>
    private UIViewByResultPoint Result_Point;

    /// <summary>
    /// ダイアログ表示ビュー
    /// </summary>
    private UIViewByResultDialog Result_Dialog;

    /// <summary>
    /// リワード表示ビュー
    /// </summary>
    private UIViewByResultReward Result_Reward;

    /// <summary>
    /// リーグ表示ビュー
    /// </summary>
    private UIViewByLeague Result_League;

    /// <summary>
    /// リーグエンブレムビュー
    /// </summary>
    private UIViewByLeagueEmblem Result_Emblem;

    /// <summary>
    /// リザルト情報
    /// </summary>
    public BattleResultData BattleResult;

    /// <summary>
    /// スコア詳細
    /// </summary>
    private BattleScoreData m_BattleScore;

    #region プロパティ
    /// <summary>
    /// スコア詳細のプロパティ
    /// </summary>
    public BattleScoreData BattleScore
    {
        get
        {
            return m_BattleScore;
        }
    }

    /// <summary>
    /// 獲得経験値（合計)
    /// </summary>
    public int GetTotalExp
    {
        get
        {
            // Sums base and VIP experience, e.g. addExp 120 and vipExp 30 give 150; with no result
            // set it reports 0.
            if( BattleResult != null )
            {
                return BattleResult.addExp + BattleResult.vipExp;
            }

            return 0;
        }
    }
    #endregion

    #region パブリックメソッド

    /// <summary>
    /// リザルトコントローラーの初期化
    /// </summary>
    public void Initialize()
    {
        // Without result data the flow jumps straight to Finish, which returns home on the next
        // Update, so one of the SetUp*ResultParam methods must run before this.
        if( BattleResult == null )
        {
            NowResultStep = ResultStep.Finish;
            return;
        }

        //View画像初期化
        if( null != Result_View )
        {
            Result_View.SetUp();
            Result_View.SetActive( true );
        }
        //スコアを初期化しておく
        if( null != Result_Score )
        {
            Result_Score.Setup();
        }
        //ポイントを初期化しておく
        if( null != Result_Point )
        {
            Result_Point.Setup();
        }
        //どっちでも良いんだけど報酬背景の初期化もしてしまう
        if( null != Result_Reward )
        {
            Result_Reward.SetUp();
        }
        // Update does nothing at Result; the step waits for an outside NextStep call to move on to
        // Score.
        NowResultStep = ResultStep.Result;
    }

    /// <summary>
    /// ウィンドウコンポーネントの巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultWindow( UIViewByResultWindow _component )
    {
    }

    /// <summary>
    /// リザルトビューコンポーネントの巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultView( UIViewByResultView _component )
    {
        // Only the first registered component is kept; later calls with another component are
        // ignored.
        if( Result_View == null ) Result_View = _component;
    }

    /// <summary>
    /// スコア表示の巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultScore( UIViewByResultScore _component )
    {
        if( Result_Score == null ) Result_Score = _component;
    }

    /// <summary>
    /// ExpPoint、RarePointコンポーネントの巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultPoint( UIViewByResultPoint _component )
    {
        if( Result_Point == null ) Result_Point = _component;
    }

    /// <summary>
    /// ダイアログビューコンポーネントの巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultDialog( UIViewByResultDialog _component )
    {
        if( Result_Dialog == null ) Result_Dialog = _component;
    }

    /// <summary>
    /// リワードビューコンポーネントの巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultReward( UIViewByResultReward _component )
    {
        if( Result_Reward == null ) Result_Reward = _component;
    }

    /// <summary>
    /// リーグビューコンポーネントの巻き取り
    /// </summary>
    /// <param name="_component"></param>
    public void SetResultLearue( UIViewByLeague _component )
    {
        // Registering this view is what lets the LeagueCheck step proceed; until then that step
        // keeps waiting.
        if( Result_League == null ) Result_League = _component;
    }

    /// <summary>
    /// リーグエンブレムビューコンポーネントの巻き取り
    /// </summary>
    /// <param name="emblem"></param>
    public void SetResultEmblem( UIViewByLeagueEmblem emblem )
    {
        if( Result_Emblem == null ) Result_Emblem = emblem;
    }

    /// <summary>
    /// リザルトステップを進める
    /// </summary>
    public void NextStep()
    {
        // Manual advancing stops at Close, because the league steps after it are changed only by
        // Update; e.g. from Reward one call gives Close and further calls do nothing.
        if( NowResultStep >= ResultStep.Close )
        {
            return;
        }

        // Moves to the next enum member, e.g. PointWait becomes LevelUp and LevelUpWait becomes
        // Reward.
        NowResultStep++;
    }
    #endregion /* パブリックメソッド */

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // Nothing runs while HasInstance reports false.
        if( !HasInstance() )
        {
            return;
        }

        switch( NowResultStep )
        {

            case ResultStep.Init:
                break;

            case ResultStep.Result:
                break;

            case ResultStep.Score:
                // The win/lose view is hidden on each frame this step runs, and the score view
                // stays up until NextStep moves on to Point.
                Result_View.SetActive( false );
                //スコアを表示
                if( m_BattleScore != null )
                {
                    Result_Score.SetActive( true );
                }
                else
                {
                    //スコアがなければスキップ
                    NowResultStep = ResultStep.Point;
                }
                break;

            case ResultStep.Point:
                // Point lasts one frame: it swaps the score view for the point view, advances that
                // view once and parks in PointWait until NextStep arrives.
                Result_Score.SetActive( false );
                //レベルアップ表示
                Result_Point.SetActive( true );
                Result_Point.NextStep();

                NowResultStep = ResultStep.PointWait;
                break;

            case ResultStep.PointWait:
                break;

            case ResultStep.LevelUp:
                // The dialog is started at its Check step and the flow parks in LevelUpWait until
                // NextStep.
                Result_Point.SetActive( false );
                //レベルアップ報酬表示
                Result_Dialog.SetActive( true );
                Result_Dialog.SetStep( UIViewByResultDialog.eStep.Check );

                NowResultStep = ResultStep.LevelUpWait;
                break;

            case ResultStep.LevelUpWait:
                break;

            case ResultStep.Reward:
                //ダイアログを非表示
                Result_Dialog.SetActive( false );
                //ポイント系を非表示
                Result_Point.SetActive( false );
                //報酬表示
                if( BattleResult.addRarePoint > 0 || BattleResult.containerId != 0 )
                {
                    // With rare points or a non-zero containerId the reward view stays up until
                    // NextStep moves on to Close.
                    Result_Reward.SetActive( true );
                }
                else
                {
                    // Nothing to reward, so Close runs on the next frame without waiting.
                    NowResultStep = ResultStep.Close;
                }
                break;

            case ResultStep.Close:
                // Close hides the reward view even when it was never shown and hands over to the
                // league steps, which NextStep no longer reaches.
                Result_Reward.SetActive( false );
                NowResultStep = ResultStep.LeagueCheck;
                break;

            //リーグ表示更新の必要の有無のチェック
            case ResultStep.LeagueCheck:
                // Returning leaves the step unchanged, so this check repeats every frame until a
                // league view registers.
                if( Result_League == null )
                {
                    return;
                }
                //リーグランクの違いが無いなら終了
                if( BattleResult.oldLeagueRank == BattleResult.newLeagueRank )
                {
                    // An unchanged rank skips the whole league display.
                    NowResultStep = ResultStep.Finish;
                    return;
                }

                //エンブレム表示ステップに移行
                NowResultStep = ResultStep.Emblem;
                // The step is set before Show is called; Emblem then waits until the view exposes
                // both rank infos.
                Result_League.Show( BattleResult.oldLeagueRank, BattleResult.newLeagueRank );//最初は変わる前のランク情報を表示
                break;

            case ResultStep.Emblem:
                if( Result_Emblem == null )
                {
                    return;
                }
                //エンブレム情報がまだ読み込まれてなければ待つ
                if( Result_League.NewLeagueRankInfo == null || Result_League.OldLeagueRankInfo == null )
                {
                    break;
                }
                //ランクiDに違いがあれば表示する
                if( Result_League.Kind == UIViewByLeague.LeagueKind.Promotion )
                {
                    // A promotion shows the new rank's emblem; any other kind shows the old rank's
                    // emblem with isDown set.
                    Result_Emblem.Show( Result_League.NewLeagueRankInfo.embleName, Result_League.NewLeagueRankInfo.animeTrigger, false );
                }
                else
                {
                    Result_Emblem.Show( Result_League.OldLeagueRankInfo.embleName, Result_League.OldLeagueRankInfo.animeTrigger, isDown: true );
                }
                // The league window opens only after the emblem has been shown.
                NowResultStep = ResultStep.League;
                Result_League.ShowWindow();
                break;

            case ResultStep.League:
                //タッチ待ち
                if( InputByTouch.GetMouseButton( 0 ) == InputByTouch.TouchInfo.Ended )
                {
                    //ランクアップのチェック
                    //初回 or ランクアップなら演出が入る
                    if( BattleResult.isFirstRankup )
                    {
                        //「いきなり*ランク」表示
                        NowResultStep = ResultStep.FirstRankUp;
                        Result_League.Show( -1, -1 );
                    }
                    else
                    {
                        if( Result_League.Kind == UIViewByLeague.LeagueKind.Promotion )
                        {
                            //「ライバル救出」中心に表示するように変更
                            Result_Emblem.Hide( Result_League.NewLeagueRankInfo.embleName, Result_League.NewLeagueRankInfo.animeTrigger, false );
                        }
                        else
                        {
                            //「ライバル救出」中心に表示するように変更
                            Result_Emblem.Hide( Result_League.OldLeagueRankInfo.embleName, Result_League.OldLeagueRankInfo.animeTrigger, isDown: true );
                        }
                        // Hiding starts the emblem change; LeagueEmblemCloseWait then polls
                        // IsChanged before finishing.
                        NowResultStep = ResultStep.LeagueEmblemCloseWait;
                    }

                }
                break;

            case ResultStep.FirstRankUp:
                //タッチ待ち
                if( InputByTouch.GetMouseButton( 0 ) == InputByTouch.TouchInfo.Ended )
                {
                    // Same emblem hide as the League step's other branch, reached only after an
                    // extra touch on the first-rank-up display.
                    if( Result_League.Kind == UIViewByLeague.LeagueKind.Promotion )
                    {
                        //「ライバル救出」中心に表示するように変更
                        Result_Emblem.Hide( Result_League.NewLeagueRankInfo.embleName, Result_League.NewLeagueRankInfo.animeTrigger, false );
                    }
                    else
                    {
                        //「ライバル救出」中心に表示するように変更
                        Result_Emblem.Hide( Result_League.OldLeagueRankInfo.embleName, Result_League.OldLeagueRankInfo.animeTrigger, isDown: true );
                    }
                    NowResultStep = ResultStep.LeagueEmblemCloseWait;
                }
                break;

            //リーグ報酬受取を表示
            case ResultStep.LeagueCompensation:
                break;

            case ResultStep.LeagueEmblemCloseWait:
                //エンブレムの切り替えが済んでいれば終了
                if( Result_Emblem.IsChanged )
                {
                    NowResultStep = ResultStep.Finish;
                }
                break;

            //タッチを待ってユーザーパラメータを閉じる
            case ResultStep.FirstRankUpCloseWait:
                //タッチ待ち
                if( InputByTouch.GetMouseButton( 0 ) == InputByTouch.TouchInfo.Ended )
                {
                    NowResultStep = ResultStep.LeagueCloseWait;
                }
                break;

            case ResultStep.LeagueCloseWait:
                NowResultStep = ResultStep.Finish;
                break;

            //対戦終了
            case ResultStep.Finish:
                //クトリボックスを削除
                Singleton<QueboxCollection>.ClearInstance();

                //リザルトからは遷移先の決め打ちでホームに戻る
                APEvent_QuestMainMenu.BackToHome();
                break;
        }
    }

    /// <summary>
    /// リザルトに使用するパラメータをセットする
    /// </summary>
    /// <param name="_result"></param>
    public void SetUpResultParam( BattleResultData _result )
    {
        // Stored before the coop check, so coop results are still shown even though they are not
        // logged.
        BattleResult = _result;

        //協力プレイならログ保存はしない
        if( BattleSystemManager.Instance.IsCoopBattle )
        {
            return;
        }

        //直近の戦歴(新)を保存
        SaveBattleLog();
    }

    /// <summary>
    /// チュートリアル専用でリザルトにパラメータをセットする
    /// </summary>
    /// <param name="_data"></param>
    public void SetUpTutorialResultParam( TrainingResultData _data )
    {
        // Builds the result from the live battle singletons instead of received data, and saves no
        // battle log; suffix 2 is read from Empire and suffix 1 from Republic, matching
        // SaveBattleLog's use of remainingBase_2 for an Empire team.
        BattleResult = new BattleResultData();
        //残りベース数
        BattleResult.remainingBase_2 = SingletonByMonoBehaviour<BreakBaseCountController>.Instance.GetBaseSpriteListCount( ChrDefine.UnitTeam.Empire );
        BattleResult.remainingBase_1 = SingletonByMonoBehaviour<BreakBaseCountController>.Instance.GetBaseSpriteListCount( ChrDefine.UnitTeam.Republic );
        //獲得スコア
        BattleResult.score_2 = SingletonByMonoBehaviour<BattleScoreManager>.Instance.GetVictoryPoint( ChrDefine.UnitTeam.Empire );
        BattleResult.score_1 = SingletonByMonoBehaviour<BattleScoreManager>.Instance.GetVictoryPoint( ChrDefine.UnitTeam.Republic );
        //残りのタイマー
        BattleResult.remainingTime = ( int )SingletonByMonoBehaviour<TimeController>.Instance.RemainingTime;
        //リザルト
        BattleResult.result = ( int )BattlestatusDefine.Result.Victory;
        // Always recorded as a Victory; the exp and level fields come from the training data,
        // while rare points, container and league ranks are not set here.
        BattleResult.addExp = _data.addExp;
        BattleResult.isLevelUp = _data.isLevelUp;
        BattleResult.level = _data.level;
        BattleResult.exp = _data.exp;
        BattleResult.nextExp = _data.nextExp;
        //自チーム敵チーム
        BattleResult.team = (int)ObjectPlayer.Instance.PlayableChar.OwnTeam;
    }

    /// <summary>
    /// 直近の戦歴(新)を保存する
    /// </summary>
    private void SaveBattleLog()
    {
        //結果格納用
        int _result = 0;

        //勝利
        if( BattleResult.result == ( int )BattlestatusDefine.Result.Victory
        	|| BattleResult.result == ( int )BattlestatusDefine.Result.VictoryByLifeDefenseSurvive
        	|| BattleResult.result == ( int )BattlestatusDefine.Result.VictoryBySuriviveOverTime )
        {
            // All three victory variants log as Win.
            _result = ( int )battlestatus.Result.Win;
        }
        //敗北
        else if( BattleResult.result == ( int )BattlestatusDefine.Result.Lose
        	|| BattleResult.result == ( int )BattlestatusDefine.Result.LoseByLifeDefenseBroken
        	|| BattleResult.result == ( int )BattlestatusDefine.Result.LoseByBaseBroken
        	|| BattleResult.result == ( int )BattlestatusDefine.Result.LoseOverTime )
        {
            // All four loss variants log as Lose; a result matching neither group keeps the value
            // 0.
            _result = ( int )battlestatus.Result.Lose;
        }

        //破壊した基地の数
        int _breakBaseCount = 0;
        //基地残り総数
        int _BaseCount = BuildPointController.Instance.GetBuildPointCountWithOutGeneral( ChrDefine.UnitTeam.None );

        // Picks the remaining-base figure of the player's own team: remainingBase_2 for Empire,
        // remainingBase_1 for every other team.
        if( BattleResult.team == ( int )ChrDefine.UnitTeam.Empire )
        {
            _breakBaseCount = BattleResult.remainingBase_2;
        }
        else
        {
            _breakBaseCount = BattleResult.remainingBase_1;
        }
        // The break count is the total from BuildPointController minus that figure, e.g. a total
        // of 10 and remainingBase_2 of 6 for an Empire player logs 4.
        _breakBaseCount = _BaseCount - _breakBaseCount;

      	//オプションメンバーのJSONを読み込んでLogListオブジェクト取得
        SaveGameList<BattleLog, BattleLogSaveJsonData> _jsonBattleLog = SaveGameList<BattleLog, BattleLogSaveJsonData>.read();
        Debug.Log( _jsonBattleLog.list.Count );

        //保存時に読み込んだLogListオブジェクトを保存
        List<BattleLog> _battleloglist = _jsonBattleLog.list;

        //BattleLog追加
        BattleLog _log = new BattleLog();

        // ToList copies both member arrays into new lists for the record.
        _log.MemberList_R = BattleResult.telmerioRepublic.ToList();
        _log.MemberList_E = BattleResult.telmerioEmpire.ToList();
        _log.Result = _result;
        _log.BreakBaseCnt = _breakBaseCount;
        // League points earned combine the diff and the score bonus, e.g. 15 and 5 log 20.
        _log.GetLeaguePoint = BattleResult.leaguePointDiff + BattleResult.scoreBonusLP;
        // The date is stored as the JSON text of battleEndDate.
        _log.BattleDate = BattleResult.battleEndDate.ToJson();

        // _battleloglist is the same list object as _jsonBattleLog.list, so adding here changes
        // what store writes.
        _battleloglist.Add( _log );
        // After the add, the oldest entry at index 0 is dropped once the count passes
        // Battle_Log_Count_Max, e.g. with a max of 20 a 21st entry pushes out the first.
        if( _jsonBattleLog.list.Count > BattleDefine.Battle_Log_Count_Max )
        {
            _jsonBattleLog.list.RemoveAt( 0 );
        }

        //JSONに変換して保存
        SaveGameList<BattleLog, BattleLogSaveJsonData>.store( _jsonBattleLog );

        Debug.LogWarning( "! SaveBattleLog:" );
    }

    /// <summary>
    /// スコアを受け取る
    /// </summary>
    /// <param name="score"></param>
    public void SetBattleScore( BattleScoreData score )
    {
        // A null score makes the Score step skip straight to Point.
        m_BattleScore = score;
    }
}
