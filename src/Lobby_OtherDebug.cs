/*
 * Defines the lobby screen classes, each deriving from Lobby_Basic with itself as the type
 * argument, and most of them add nothing. The debug "other" screen lazily builds a load-stream
 * user collection that names one JSON loader type and returns it to the base class. The
 * matching-select screen prepares the battle singletons and a rule id before league matches, shows
 * or hides platinum buttons by league rank, and drives a FriendMatch child component that it finds
 * lazily. The setting and stage-select screens start coroutines that poll every frame until JSON
 * singletons report loaded, then fill a repair-item label or clone template buttons into a grid
 * with click delegates that carry the stage index.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;



/// <summary>
/// ラ ビ ー 　　　　OTHER_Debug
/// </summary>
public class Lobby_OtherDebug : Lobby_Basic<Lobby_OtherDebug> {

	// デバック シーン 共通 Object
	public List<LobbyOtherMenuItemDebug> menus = new List<LobbyOtherMenuItemDebug>();

	/// <summary>
	/// The cast succeeds because collection always holds an
	/// LSUser_LobbyOtherDebug&lt;Lobby_OtherDebug&gt;, which derives from
	/// ILoadStreamUserCollection&lt;Lobby_OtherDebug&gt;.
	/// </summary>
	protected override ILoadStreamUserCollection<Lobby_OtherDebug> getLSUserCollectionClass()
	{
		return collection as ILoadStreamUserCollection<Lobby_OtherDebug>;
	}

	/// <summary>
	/// Typed as object and stays null until collection is first read.
	/// </summary>
	private object _collection;
	private object collection
	{ 
		get {
			// Created once; its gameObject comes from
			// LocationEntityBase<Lobby_OtherDebug>.getInstance(), so that instance must exist at
			// the first read.
			if( _collection == null ){
				_collection = new LSUser_LobbyOtherDebug<Lobby_OtherDebug>{
					gameObject = LocationEntityBase<Lobby_OtherDebug>.getInstance().gameObject
				};
			}
			return _collection;
		}
	}
}

public class LSUser_LobbyOtherDebug<T> : ILoadStreamUserCollection< T > {
	/// <summary>
	/// The collection loads exactly one type, the debug other-menu JSON loader; a new array is
	/// built on each call.
	/// </summary>
	public override  System.Type[] List() {
		return new System.Type[1]{
			typeof(LoadJsons_LobbyOtherMenusDebug)
		};
	}
}

/// <summary>
/// ラビュー
/// </summary>
public class Lobby_View : Lobby_Basic<Lobby_View> {
}

/// <summary>
/// ロビーのバトル募集詳細
/// </summary>
public class Lobby_BattleCoopInfo : Lobby_Basic<Lobby_BattleCoopInfo> {
}

/// <summary>
/// ロビーのイベントバトル募集詳細
/// </summary>
public class Lobby_BattleEventInfo : Lobby_Basic<Lobby_BattleEventInfo> {
}

/// <summary>
/// ロビーのバトル開始ボタン
/// </summary>
public class Lobby_BattleLarge : Lobby_Basic<Lobby_BattleLarge> {
}

/// <summary>
/// ロビーのバトル募集リスト
/// </summary>
public class Lobby_BattleLists : Lobby_Basic<Lobby_BattleLists> {
}

/// <summary>
/// ロビーのバトル会場選択
/// </summary>
public class Lobby_BattleMatchingSelect : Lobby_Basic<Lobby_BattleMatchingSelect> {
    /// <summary>
    /// Cached by StartFriendMatch or EndFriendMatch; null until one of them runs.
    /// </summary>
    private FriendMatch _FriendMatch;

    public bool CanShowFriendProfile
    {
        get
        {
            // Returns false before the component is cached, so the profile can be shown only while
            // a found FriendMatch is in its ListView step.
            if (_FriendMatch == null)
            {
                return false;
            }

            return _FriendMatch.Step == FriendMatch.ProcessStep.ListView;
        }
    }

    public void ShowContainerLimitOberDialog(System.Action callback)
    {
        // The message is looked up under Lobby_BattleSetting's transform and split on commas: part
        // 0 and part 1 go to setActive as the first two arguments, part 2 labels the left button
        // and part 3 the right, so the text needs at least four comma-separated parts.
        var messages = Messages.get(LocationEntityBase<Lobby_BattleSetting>.getInstance().transform, "APEvent_Lobby_BattleSetting.ContainerLimitOver").Split(',');

        var selectorButton = new Dictionary<DialogController.selector, DialogController.Customize>
            {{
                DialogController.selector.LEFT,
                new DialogController.Customize()
                    {
                        text = messages[2],
                        action = () =>
                        {
                            // The callback runs first, then the dialog closes; the right button
                            // only closes it.
                            callback();
                            DialogController.setActive(false, null);
                        }
                    }
                },
            {
                DialogController.selector.RIGHT,
                new DialogController.Customize()
                    {
                        text = messages[3],
                        action = () =>
                        {
                            DialogController.setActive(false, null);
                        }
                    }
                }};

        DialogController.setActive(messages[0], messages[1], selectorButton);
    }

    /// <summary>
    /// リーグランクマッチへ遷移
    /// </summary>
    public void StartLeagueRankMath()
    {
        // Both league entry points run the same sequence: matching BGM, a new BattleSystemManager
        // flagged online and initialized, then the rule id.
        SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1f, null, "UI_Preload");

        //バトルデータの初期化
        SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
        // Set on the instance created by CreateInstance(true) just above, before Initialize is
        // called on it.
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = true;
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
        // Default rule for league rank match; the debug block below may replace it.
        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = 1;     //リーグランクマッチ

        // Debug override applies only at Debug_LoadPrefab_Level 1 or higher; the text of the
        // UILabel under ___DBG_RULE_ID_INPUT replaces RuleId if it parses as an int, so "21" gives
        // 21, while the placeholder "input" or text such as "abc" keeps the default 1.
        if ( 1<=LoaderSetting.instance.Debug_LoadPrefab_Level )
        {
            GameObject ObjRuleID = GameObject.Find(@"___DBG_RULE_ID_INPUT");
            if ( null!=ObjRuleID )
            {
                UILabel Uiid = ObjRuleID.GetComponentInChildren<UILabel>();
                if ( null!=Uiid )
                {
                    string strLabel = Uiid.text;
                    int value = 0;
                    if ( strLabel!=@"input" && int.TryParse( strLabel, out value ) ) // @input: 初期値
                    {
                        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// プラチナリーグランクマッチへ遷移
    /// </summary>
    public void StartPlatinumLeagueRankMath()
    {
        SystemBase<AudioManager2>.Instance.StopAndPlayBGM("M05_matching", true, 1f, null, "UI_Preload");

        //バトルデータの初期化
        SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = true;
        SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
        // Default 21 for platinum league rank match; the same debug label can override it as in
        // StartLeagueRankMath.
        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = 21;    //プラチナリーグランクマッチ

        if ( 1 <= LoaderSetting.instance.Debug_LoadPrefab_Level ) {
            GameObject ObjRuleId = GameObject.Find( @"___DBG_RULE_ID_INPUT" );
            if ( null != ObjRuleId ) {
                UILabel Uiid = ObjRuleId.GetComponentInChildren<UILabel>();
                if ( null != Uiid ) {
                    string strLabel = Uiid.text;
                    int value = 0;
                    if ( strLabel != @"input" && int.TryParse( strLabel, out value ) ) { // @input: 初期値
                        SingletonByMonoBehaviour<BattleConfig>.Instance.RuleId = value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// フレンドマッチ へ 遷移
    /// </summary>
    public void StartFriendMatch()
    {
        if( _FriendMatch == null )
        {
            // Search includes inactive children (true), so a hidden FriendMatch is still found;
            // the result is cached for later calls.
            _FriendMatch = gameObject.GetComponentInChildren<FriendMatch >( true );
        }

        _FriendMatch.SetActive( true );
    }

    /// <summary>
    /// フレンドマッチ へ 終了
    /// </summary>
    public void EndFriendMatch()
    {
        if( _FriendMatch == null )
        {
            // Same lazy lookup as StartFriendMatch, so ending works even if starting never ran.
            _FriendMatch = gameObject.GetComponentInChildren<FriendMatch >( true );
        }

        _FriendMatch.SetActive( false );
    }

    /// <summary>
    /// 入室開始
    /// </summary>
    public void EnteringRoom( FriendMatchRoomInfo info )
    {
        // Uses the cached field directly, so StartFriendMatch or EndFriendMatch must have run
        // first to fill it.
        _FriendMatch.EnteringRoom( info );
    }

    /// <summary>
    /// Assigned by AttachLabel; until then UpdatePaidPointRewardLabel returns without doing
    /// anything.
    /// </summary>
    private UILabel _RemainBattleRewardPaidPointLabel;
    /// <summary>リーグランクマッチのラベルを更新</summary>
    public void UpdatePaidPointRewardLabel()
    {
        if (_RemainBattleRewardPaidPointLabel == null)
        {
            return;
        }

        // The message is formatted with the remaining count and split on commas: a count of 3
        // selects part 0, while 0 or less selects part 1.
        var messages =
            Messages.get(
                LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().transform,
                "Lobby_BattleMatchingSelect.RemainRewardPaidPoint",
                ParameterUserProfile.OwnerProfile.remainBattleRewardPaidPointNum.ToString()).Split(',');

        if (ParameterUserProfile.OwnerProfile.remainBattleRewardPaidPointNum > 0)
        {
            _RemainBattleRewardPaidPointLabel.text = messages[0];
        }
        else
        {
            _RemainBattleRewardPaidPointLabel.text = messages[1];
        }
    }

    public void AttachLabel(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // Takes the UILabel on obj itself, not its children, and refreshes the text right away.
        _RemainBattleRewardPaidPointLabel = obj.gameObject.GetComponent<UILabel>();
        UpdatePaidPointRewardLabel();
    }

    /// <summary>
    /// プラチナ 両リーグボタンにイベントアタッチ
    /// </summary>
    /// <param name="obj"></param>
    public void AttachPlatinumBattle(GameObject obj, int leagueRank)
    {
        if (obj == null)
        {
            return;
        }

        // Owner rank below the required rank hides the button: rank 4 against leagueRank 5 hides
        // it, while rank 5 or higher wires the click.
        if (ParameterUserProfile.OwnerProfile.leagueRank < leagueRank)
        {
            obj.SetActive(false);
            return;
        }

        var eventHandler = obj.GetComponentSafe<UIEventTrigger>();
        // EventDelegate.Set replaces any existing onClick delegates with the single platinum start
        // call.
        EventDelegate.Set(eventHandler.onClick, new EventDelegate.Callback(StartPlatinumLeagueRankMath));
    }
}

/// <summary>
/// ロビーのパイロット選択
/// </summary>
public class Lobby_BattlePilot : Lobby_Basic<Lobby_BattlePilot> {
}

/// <summary>
/// ロビーの戦闘準備
/// </summary>
public class Lobby_BattleSetting : Lobby_Basic<Lobby_BattleSetting> {
    /// <summary>
    /// Filled by SetRecoveryCountCoroutine after SetRecoveryCountObject finds it.
    /// </summary>
    private UILabel _RecoveryItemNum;

    private IEnumerator SetRecoveryCountCoroutine()
    {
        // Yields one frame at a time until the AllUserDataList singleton exists and reports
        // loaded; the item and level data are read only after that.
        while (ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>.GetInstance() == null ||
               !ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        //修理アイテムの データ
        var recoveryItem = LocationEntityBase<OwnerProfileManager>.getInstance().UserRecoveryItem;
        var playerLevel = MstPlayerLevelGetter.GetPlayerLevel( ParameterUserProfile.OwnerProfile.level );
        //データがなかった場合、0個表示
        if (recoveryItem == null || playerLevel == null)
        {
            // Missing item data or an unknown player level shows ×0.
            _RecoveryItemNum.text = "×" + 0;
            yield break;
        }

        //プレイヤーレベルから最大量を取得し、数を表示
        int maxNum = playerLevel.maxRepairItem;
        // Shows the smaller of owned count and the level cap: owning 7 with maxRepairItem 5 shows
        // ×5, owning 3 shows ×3.
        int numberOfCarry = recoveryItem.num < maxNum ? recoveryItem.num : maxNum;
        _RecoveryItemNum.text = "×{0}".Replacement( numberOfCarry );
    }

    public void SetRecoveryCountObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // The label is assigned before the coroutine starts, and the coroutine reads it only after
        // its loading wait.
        _RecoveryItemNum = obj.GetComponentInChildren<UILabel>();
        StartCoroutine(SetRecoveryCountCoroutine());
    }
}

/// <summary>
/// ロビーのランキング
/// </summary>
public class Lobby_BattleShowRanking : Lobby_Basic<Lobby_BattleShowRanking> {
}

/// <summary>
/// ロビーのランキング過去報酬
/// </summary>
public class Lobby_BattleShowRankingReward : Lobby_Basic<Lobby_BattleShowRankingReward> {
}

/// <summary>
/// ロビーのステージ選択
/// </summary>
public class Lobby_BattleStageSelect : Lobby_Basic<Lobby_BattleStageSelect>
{
    [SerializeField]
    public List<UIEventTrigger> _ButtonEventList;

    public void InitializeButtonEvent(GameObject buttonRoot)
    {
        if (buttonRoot == null)
        {
            return;
        }

        // The coroutine waits for the coop stage JSON before building any button.
        StartCoroutine(InitializeButtonEventCoroutine(buttonRoot));
    }

    public IEnumerator InitializeButtonEventCoroutine(GameObject buttonRoot)
    {
        //ジョブンのロード待ち
        while (ILoadJsonUserNlib<JsonData, CoopStageData>.GetInstance() == null ||
               !ILoadJsonUserNlib<JsonData, CoopStageData>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        GameObject normalBattleObj = buttonRoot.FindGameObject("button_01");
        GameObject eventBattleObj = buttonRoot.FindGameObject("event_01");
        GameObject buttonParent = buttonRoot.FindGameObject("grid");
        // The button_01 and event_01 templates are hidden so that only their clones under grid
        // appear.
        normalBattleObj.SetActive(false);
        eventBattleObj.SetActive(false);

        //ステージ数で回す
        var stageList = ILoadJsonUserNlib<JsonData, CoopStageData>.GetInstance().GetAll().ToArray();
        int stageCount = stageList.Length;
        // During the home tutorial only the first stage gets a button.
        if ( APEvent_PlayerGuide.IsHomeTutorial() ) {
            stageCount = 1;
        }

        // Reset on every run of this coroutine.
        _ButtonEventList = new List<UIEventTrigger>();
        for (int i = 0; i < stageCount; i++)
        {
            //イベント判定
            GameObject buttonObj;
            // isEvent picks the event template; the clone is named with a two-digit index, so
            // index 3 becomes "event_03" or "normal_03".
            if (stageList[i].Value.isEvent)
            {
                buttonObj = FactoryPrefab.Create(
                    eventBattleObj,
                    buttonParent.transform,
                    "event_{0:00}".Replacement(i),
                    true
                );
            }
            else
            {
                buttonObj = FactoryPrefab.Create(
                    normalBattleObj,
                    buttonParent.transform,
                    "normal_{0:00}".Replacement(i),
                    true
                );
            }

            UIEventTrigger buttonEvent = buttonObj.GetComponentSafe<UIEventTrigger>();
            UILabel stageName = buttonObj.GetComponentInChildren<UILabel>();
            stageName.text = stageList[i].Value.stageName;

            var apEvent = buttonObj.gameObject.AddComponent<APEvent_Lobby_BattleStageSelect>();
            // Each button gets its own added component; parameter 0 receives the stage index as a
            // string and parameter 1 the isEvent flag, so Event_Select_Stage must take at least
            // two parameters in that order.
            var eventDel = new EventDelegate(apEvent, "Event_Select_Stage");

            //ステージナンバーの送信
            eventDel.parameters[0].value = i.ToString();
            eventDel.parameters[1].value = stageList[i].Value.isEvent;
            EventDelegate.Add(buttonEvent.onClick, eventDel);
        }

        //グリッド整列
        UIGrid grid = buttonParent.GetComponent<UIGrid>();
        if (grid)
        {
            // Lays out the clones just added under grid.
            grid.Reposition();
        }
    }
}

/// <summary>
/// ロビーのトレインング概要
/// </summary>
public class Lobby_BattleTrainingInfo : Lobby_Basic<Lobby_BattleTrainingInfo> {
}

/// <summary>
/// ロビーのトレインングステージ選択
/// </summary>
public class Lobby_BattleTrainingSelect : Lobby_Basic<Lobby_BattleTrainingSelect> {
    [SerializeField]
    public List<UIEventTrigger> _ButtonEventList;

    /// <summary>
    /// Root holding the templates and the grid; InitializeButtonEvent does nothing while it is
    /// unset.
    /// </summary>
    public GameObject _ButtonRoot;

    public void InitializeButtonEvent()
    {
        if (_ButtonRoot == null)
        {
            return;
        }

        // The coroutine waits for training stage data to be loaded and, only if a training result
        // singleton exists, for that too; a missing result singleton does not block it.
        StartCoroutine(InitializeButtonEventCoroutine());
    }

    /// <summary>
    /// ボタンの数とイベント登録
    /// </summary>
    /// <returns></returns>
    public IEnumerator InitializeButtonEventCoroutine()
    {
        //ジョブンのロード待ち
        while ((ILoadJsonUserNlib<JsonData, TrainingStageData>.GetInstance() == null ||
                !ILoadJsonUserNlib<JsonData, TrainingStageData>.GetInstance().isLoaded()) ||
               (ILoadJsonUserNlib<JsonData, TrainingResultData>.GetInstance() != null &&
                !ILoadJsonUserNlib<JsonData, TrainingResultData>.GetInstance().isLoaded()))
        {
            yield return 0;
        }

        GameObject normalBattleObj = _ButtonRoot.FindGameObject("button_01");
        GameObject advBattleObj = _ButtonRoot.FindGameObject("adv_01");
        GameObject buttonParent = _ButtonRoot.FindGameObject("grid");
        normalBattleObj.SetActive(false);
        // Templates are hidden before any early exit, so they stay hidden on a repeated call too.
        advBattleObj.SetActive(false);

        //ステージ数で回す
        var stageList = ILoadJsonUserNlib<JsonData, TrainingStageData>.GetInstance().GetAll().ToArray();
        int stageCount = stageList.Length;
        _ButtonEventList = new List<UIEventTrigger>();

        // If grid already has children, the coroutine stops without cloning, so a repeated call
        // does not add duplicate buttons.
        if (buttonParent.transform.childCount != 0)
        {
            yield break;
        }

        for (int i = 0; i < stageCount; i++)
        {
            //イベント判定
            GameObject buttonObj;
            // isAdventure picks the adv_01 template, giving names like "adv_02"; other stages
            // clone button_01 as "normal_02".
            if (stageList[i].Value.isAdventure)
            {
                buttonObj = FactoryPrefab.Create(
                    advBattleObj,
                    buttonParent.transform,
                    "adv_{0:00}".Replacement(i),
                    true);
            }
            else
            {
                buttonObj = FactoryPrefab.Create(
                    normalBattleObj,
                    buttonParent.transform,
                    "normal_{0:00}".Replacement(i),
                    true);
            }

            var buttonEvent = buttonObj.GetComponentSafe<UIEventTrigger>();
            var stageName = buttonObj.GetComponentInChildren<UILabel>();
            stageName.text = stageList[i].Value.stageName;

            var apEvent = buttonObj.gameObject.AddComponent<APEvent_Lobby_BattleTrainingSelect>();
            var eventDel = new EventDelegate(apEvent, "Event_Select_Stage");

            //ステージナンバーの送信
            eventDel.parameters[0].value = i.ToString();
            // As in the stage select, parameter 0 is the index string and parameter 1 here is the
            // isAdventure flag.
            eventDel.parameters[1].value = stageList[i].Value.isAdventure;
            EventDelegate.Add(buttonEvent.onClick, eventDel);

            //クリアスプライト
            if (stageList[i].Value.isClear)
            {
                // Cleared stages show their "clear" child object.
                buttonObj.FindDeep("clear", true).SetActive(true);
            }
        }

        //グリッド整列
        UIGrid grid = buttonParent.GetComponent<UIGrid>();
        if (grid)
        {
            grid.Reposition();
        }
    }
}

/// <summary>
/// 協力戦での準備
/// </summary>
public class Lobby_CoopBattleSetting : Lobby_Basic<Lobby_CoopBattleSetting>
{
    private const int RecoveryCarryInNumber = 2;
    private UILabel _RecoveryItemNum;

    /// <summary>
    /// Same loading wait and capped count as Lobby_BattleSetting's coroutine.
    /// </summary>
    private IEnumerator SetRecoveryCountCoroutine()
    {
        while (ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>.GetInstance() == null ||
               !ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>.GetInstance().isLoaded())
        {
            yield return 0;
        }

        //修理アイテムの データ
        GetItemUserData recoveryItem = LocationEntityBase<OwnerProfileManager>.getInstance().UserRecoveryItem;
        MstPlayerLevel playerLevel = MstPlayerLevelGetter.GetPlayerLevel( ParameterUserProfile.OwnerProfile.level );
        //データがなかった場合、0個表示
        if (recoveryItem == null || playerLevel == null)
        {
            _RecoveryItemNum.text = "×" + 0;
            yield break;
        }

        //プレイヤーレベルから最大量を取得し、数を表示
        int maxNum = playerLevel.maxRepairItem;
        // Owning 1 item with a cap of 4 shows ×1; owning 9 with a cap of 4 shows ×4.
        int numberOfCarry = recoveryItem.num < maxNum ? recoveryItem.num : maxNum;
        _RecoveryItemNum.text = "×{0}".Replacement( numberOfCarry );
    }

    public void SetRecoveryCountObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // The label is set before the coroutine starts so it is ready when the count is written.
        _RecoveryItemNum = obj.GetComponentInChildren<UILabel>();
        StartCoroutine(SetRecoveryCountCoroutine());
    }
}


/// <summary>
/// ロビーのコンテナ報酬
/// </summary>
public class Lobby_ContainerResult : Lobby_Basic<Lobby_ContainerResult> {
}
