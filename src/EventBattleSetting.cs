/*
 * Fills the event battle settings screen for the stage selected in Lobby_CoopBattleConfig. Awake
 * caches the stage image and the point and rank labels by hierarchy path, and each enable restarts
 * SetEventInfoCoroutine. That coroutine waits for the stage data, loads the stage atlas, then
 * branches on the stage's event type. A Censure event shows personal and total points, while a
 * Ranking event fetches the user's event record, shows points and rank, and may play a ranking
 * result screen that waits for a tap, animates out and is destroyed.
 */
using System.Collections;
using System.Linq;
using System;
using UnityEngine;

public class EventBattleSetting : SingletonByMonoBehaviour<EventBattleSetting>
{
    /// <summary>
    /// Values match eventSubdueData.eventType as cast in IsRankingBattle and SetEventInfoCoroutine;
    /// any other number matches neither case.
    /// </summary>
    public enum EventType
    {
        Censure = 0,
        Ranking = 1,
    }

    private UISprite _BattleSprite;
    private UILabel  _SubdueCount;
    private UILabel  _SubdueAllCount;
    private UILabel  _RankLabel;
    /// <summary>
    /// Cached on the first result screen; _StartAnimState holds the state before the IN trigger,
    /// and the coroutine waits to return to it after OUT.
    /// </summary>
    private Animator _RankingResultAnimator;
    private AnimatorStateInfo _StartAnimState;
    /// <summary>
    /// Key passed to LoadBase.isLoading to turn the loading indicator on and off around the result
    /// screen load.
    /// </summary>
    private string _LoadKey = "RankingResultResourceLoad";
    /// <summary>
    /// Kept so OnEnable can stop an earlier run before starting a new one.
    /// </summary>
    private Coroutine _EventInfoCoroutine;

    /// <summary>
    /// False when there is no config, no selected stage or no event data; otherwise true only for
    /// event type Ranking.
    /// </summary>
    public bool IsRankingBattle
    {
        get
        {
            if (!Lobby_CoopBattleConfig.HasInstance() || Lobby_CoopBattleConfig.Instance.SelectedStage == null) { return false; }

            var stage = Lobby_CoopBattleConfig.Instance.SelectedStage;
            if (stage == null) { return false; }

            if (stage.eventSubdueData == null) { return false; }  // 討伐イベント以外でなにか付けたい場合はここを変更

            EventType event_type = (EventType)stage.eventSubdueData.eventType;
            return event_type ==  EventType.Ranking;
        }
    }
            

    public IEnumerator SetEventInfoCoroutine()
    {
        // Polls once per frame until a stage is selected and the CoopStageData loader reports
        // loaded.
        while( !Lobby_CoopBattleConfig.HasInstance() || Lobby_CoopBattleConfig.Instance.SelectedStage == null ) { yield return null; }
        while( ILoadJsonUserNlib<LitJson.JsonData, CoopStageData>.GetInstance() == null ||
               !ILoadJsonUserNlib<LitJson.JsonData, CoopStageData>.GetInstance().isLoaded() ) { yield return null; }

        // stageImg holds either a sprite name or "atlas|sprite": "stage01" takes sprite stage01
        // from Atlas_coop00, and "atlasA|stage01" takes it from atlasA. Parts after the second are
        // ignored.
        string[] splitImageDatas = Lobby_CoopBattleConfig.Instance.SelectedStage.stageImg.Split('|');
        string stageImage = string.Empty;
        FactoryAssetFromAssetBundle<UIAtlas> loader = new FactoryAssetFromAssetBundle<UIAtlas>();
        if (splitImageDatas.Length == 1)
        {
            stageImage = splitImageDatas[0];
            StartCoroutine(loader.loadAsync("Coop_Default", "Atlas_coop00", false, true));
        }
        else
        {
            stageImage = splitImageDatas[1];
            StartCoroutine(loader.loadAsync("Coop_Default", splitImageDatas[0], false, true));
        }

        while (!loader.isLoaded) { yield return null; }
        _BattleSprite.atlas = loader.LoadAsyncResult;
        _BattleSprite.spriteName = stageImage;

        // The setting button is shown if found; for a Ranking event it is hidden again unless the
        // event is being held.
        var button = transform.FindDeepest("btn_setting", 5, false);
        if(button)
        {
            button.SetActive(true);
        }

        // Resets the caption of the total label, which SetUpRankingBattle may have renamed on an
        // earlier run.
        _SubdueAllCount.parent.GetComponent<UILabel>().text = "総討伐数";

        var data = Lobby_CoopBattleConfig.Instance.SelectedStage.eventSubdueData;

        // 討伐イベントデータ が 取得できなければ見えないように 0 をセットしておく
        if (data == null)
        {
            _SubdueCount.text    = "0";
            _SubdueAllCount.text = "0";
        }
        else
        {
            // Event types other than Censure and Ranking leave the labels as they were.
            switch( (EventType)data.eventType )
            {
            case EventType.Censure : SetUpCensureBattle(data);                  break;
            case EventType.Ranking : {
                                                                     
                                         // ここから先は ライブラリでは作成できない指示が出ているため直接ユーザーデータが必要
                                         var json = gameObject.ReAddingComponent<LoadJsons_GetEventUserData>();
                                         while (!json.isLoaded()) { yield return null; }
                                         // Only the first entry of the loaded user data is used.
                                         var user_data = json.GetAll().First().Value;

                                         button.SetActive(user_data.isEventHold);
                                                                                   
                                         SetUpRankingBattle(user_data); 
                                     }
                                     break;
            }
        }
    }

    private void SetUpCensureBattle(EventSubdueData _data)
    {
        // "N0" adds digit grouping with no decimals, so 1234567 becomes 1,234,567 under an English
        // culture.
        _SubdueCount   .text = _data.userPoint .ToString("N0");
        _SubdueAllCount.text = _data.totalPoint.ToString("N0");
        ViewCensureBattleUI(true);
        ViewRankingBattleUI(false);
    }
    
    private void SetUpRankingBattle(EventUserData _data)
    {

        // A user without points sees "-" instead of a rank: point 0 and rank 12 gives "-", while
        // point 50 and rank 12 gives "12".
        long user_point = _data.ranking.point;
        int rank = _data.ranking.rank;
        string rank_view = "-";
        if (user_point > 0)
        {
            rank_view = rank.ToString();
        }

        _RankLabel.text      = rank_view;
        // Unlike the Censure view, the point is written without digit grouping, and the result
        // screen copies this text as is.
        _SubdueAllCount.text = user_point.ToString();

        // ラベル名の変更
        _SubdueAllCount.parent.GetComponent<UILabel>().text = "討伐数";

        ViewCensureBattleUI(false);
        ViewRankingBattleUI(true);

        // Static flag on LLState_Lobby_BattleSetting, set whenever a Ranking event is shown here.
        LLState_Lobby_BattleSetting.rankingBattle = true;

        // The result screen is played only when the user data sets resultDispFlg.
        if (_data.resultDispFlg)
        {
            StartCoroutine(ShowRankingResultCoroutine());
        }
    }

    /// <summary>
    /// The Censure view consists of the "control" and "ticket_base" objects; any that are not found
    /// are skipped.
    /// </summary>
    private void ViewCensureBattleUI(bool _show)
    {
        GameObject obj = transform.FindDeepest("control", 10, false);
        if (obj != null)
        {
            obj.SetActive(_show);
        }

        obj = transform.FindDeepest("ticket_base", 10, false);
        if (obj != null)
        {

            obj.SetActive(_show);
        }
    }

    /// <summary>
    /// The Ranking view consists of "btn_rank" and "info_rank"; any that are not found are skipped.
    /// </summary>
    private void ViewRankingBattleUI(bool _show)
    {
        GameObject obj = transform.FindDeepest("btn_rank", 5, false);
        if (obj != null)
        {
            obj.SetActive(_show);
        }
        obj = transform.FindDeepest("info_rank", 10, false);
        if (obj != null)
        {
            obj.SetActive(_show);
        }
    }

    /// <summary>
    /// ランキング報酬画面
    /// </summary>
    private IEnumerator ShowRankingResultCoroutine()
    {
        // The loading indicator stays on from the start of the prefab load until the IN animation
        // is triggered.
        LoadBase.isLoading(true, this._LoadKey);
        FactoryPrefabFromAssetBundle loader = new FactoryPrefabFromAssetBundle();
        // The load coroutine runs on the BackGroundFrame instance rather than on this component.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(loader.loadAsync("UI_Default", "UI_layout_battle_event_result_00", false, true));

        // Yields each frame through TryLoop while the prefab load is unfinished.
        TryLoop loop = new TryLoop().setMethod(() => { return !loader.isLoaded; });
        while (loop.Next()) { yield return true; }

        GameObject prefab = loader.LoadAsyncResult;

        UIPanel panel = prefab.GetComponent<UIPanel>();
        if (panel != null)
        {
            // Depth 200 draws the result panel above NGUI panels of lower depth.
            panel.depth = 200;
        }

        Transform tf;

        // Point and rank texts are copied from the labels SetUpRankingBattle filled, so that
        // method must run first.
        tf = prefab.transform.Find("label_pt_num");
        if (tf != null)
        {
            UILabel label = tf.GetComponent<UILabel>();
            if (label != null)
            {
                label.text = _SubdueAllCount.text;
            }
        }

        tf = prefab.transform.Find("rank/ranking_num");
        if (tf != null)
        {
            UILabel label = tf.GetComponent<UILabel>();
            if (label != null)
            {
                label.text = _RankLabel.text;
            }
        }

        tf = prefab.transform.Find("bg");
        if (tf != null)
        {
            UISprite sprite = tf.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.atlas = _BattleSprite.atlas;
                // The background uses the stage sprite name plus a suffix from the same atlas, so
                // stage01 becomes stage01_event_result.
                sprite.spriteName = string.Format("{0}_event_result", _BattleSprite.spriteName);
            }
        }

        prefab.SetParent(gameObject, false);

        // The BRINENEX_Animator_Controll component is removed before the Animator triggers below
        // are set.
        Destroy(prefab.GetComponent<BRINENEX_Animator_Controll>());
                        
        // ランキング
        if( _RankingResultAnimator == null )
        {
            _RankingResultAnimator = prefab.GetComponent<Animator>();
            _StartAnimState = _RankingResultAnimator.GetCurrentAnimatorStateInfo(0);
        }

        _RankingResultAnimator.SetTrigger("IN");

        LoadBase.isLoading(false, this._LoadKey);

        // At least three seconds pass before a tap can close the screen, and only a touch that has
        // ended counts.
        yield return new WaitForSeconds(3.0f);

        while( true )
        {
            if( InputByTouch.GetMouseButton(0) == InputByTouch.TouchInfo.Ended ) { break; }
            yield return null;
        }

        _RankingResultAnimator.SetTrigger("OUT");

        while( true )
        {
            // Waits until the animator is back in the state recorded before IN, meaning the OUT
            // animation has finished, before destroying the prefab.
            if( _StartAnimState.fullPathHash == _RankingResultAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash ) { break; }
            yield return null;
        }

        DestroyImmediate(prefab);
        // ここまで
    }

    protected override void Awake()
    {
        base.Awake ();
        
        // If no image sprite is found, neither Awake nor OnEnable starts the coroutine.
        this._BattleSprite   = this.gameObject.GetComponentFromTarget<UISprite>("image", false, true);
        this._SubdueCount    = this.gameObject.FindComponent<UILabel>("setting/info/info_base/control/num");
        this._SubdueAllCount = this.gameObject.FindComponent<UILabel>("setting/info/info_base/total_control/num");
        this._RankLabel      = this.gameObject.FindComponent<UILabel>("setting/info/info_rank/total_control/num");

        if (this._BattleSprite == null)
        {
            return;
        }

        _EventInfoCoroutine = StartCoroutine(SetEventInfoCoroutine());
    }

    protected void OnEnable()
    {
        if (this._BattleSprite == null)
        {
            return;
        }

        LobbyBackGround3D.Instance.SetCameraRootPos(Vector3.zero);
        LobbyBackGround3D.Instance.ChangeLocation(LocationKind.battle01);

        // Awake has already started one run, and stopping it here keeps only one copy of the
        // coroutine running.
        if (_EventInfoCoroutine != null)
        {
            StopCoroutine(_EventInfoCoroutine);
        }
        _EventInfoCoroutine = StartCoroutine(SetEventInfoCoroutine());

        // 動作確認において、イベント画面に移動した時にキャラクターがいないバグが発生しているためここで処理を追加しておく
        LobbyCharacterManager.Instance.ShowCharacter();
    }
}
