/*
 * Drives one battle, from matching to the result, as a chain of steps run by
 * BattleProcessController. Initialize attaches the helper components for the current mode.
 * RegisterProcess then binds each BattleProcessStep to a handler here or on another controller,
 * and the chain starts at the Initialize step. Most step coroutines record their own progress in
 * MemberDatabase, and online non-hosts then stay in a wait loop, so only the host or an offline
 * player checks every member's progress and calls NextProcess. The mode flags, the result-fetch
 * flags and _IsError are shared between steps. The error handlers park the chain in Wait and later
 * route it through DisconnectedPhoton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class BattleSystemManager : SingletonByMonoBehaviour<BattleSystemManager>
{
    /// <summary>
    /// Key used for every ScreenMaskController call in this class, so that Initialize, the quest
    /// step, BattleStart, ClearScreenMask and the error handlers all raise and lower the same mask.
    /// </summary>
    private const string ScreenMaskKey = "BattleSystemManager_ScreenMaskKey";
    /// <summary>
    /// Key for the loading indicator that only SetBattleLoadingMask and ClearBattleLoadingMask use.
    /// It is separate from LLState_Quest.loadingkey, which the other steps clear.
    /// </summary>
    private readonly string LoadingKey = "BattleSystemManager_Loading";

    /// <summary>
    /// Serialized database of battle members and their step progress. When nothing is assigned, the
    /// MemberDatabase getter creates one on first use.
    /// </summary>
    [SerializeField] private BattleMemberDatabase _MemberDatabase = null;


    private bool _IsOnlineBattle = false;
    private bool _IsTutorialBattle = false;
    private bool _IsCoopBattle = false;
    private bool _IsFriendMatch = false;
    /// <summary>
    /// Latch for the last-minute warning in BattleMainUpdate, so the message and the BGM switch
    /// happen once per battle instead of on every frame under 60 seconds.
    /// </summary>
    private bool _FewRemainingTime = false;

    private bool _IsBattleUpdate = false;
    private bool _IsMasterBaseDestroyed = false;
    private bool _IsError = false;
    /// <summary>
    /// Chooses where BattleError sends the game: the title when true, the lobby when false. Only
    /// OnBattleErrorByTimeout clears it.
    /// </summary>
    private bool _ErrorReturnTitle = true;
    private bool _SkipMapView = false;
    /// <summary>
    /// Set from outside through IsEndBattle. BattleFinish reads it to go straight to fetching the
    /// battle result instead of sending the end-battle report.
    /// </summary>
    private bool _IsEndBattle = false;
    /// <summary>
    /// When set through IsEndBattleToRetry, the result and score steps skip their server requests
    /// and only record progress.
    /// </summary>
    private bool _IsEndBattleToRetry = false;
    /// <summary>
    /// Set once the result or score response has arrived. BattleFinish uses these two flags to
    /// resume the online chain after the last piece already done.
    /// </summary>
    private bool _IsGetBattleResult = false;
    private bool _IsGetBattleScore = false;
    private bool _isCameraAnimation = false;
    private string _BattleBGMName = null;
    private int _TutorialQuestID = -1;
    /// <summary>
    /// Reconnect count per player nickname. BattleSetting adds each player with 0, and
    /// RequestEndBattleAPI sends the contents as RetryCount. The dictionary is public, so other
    /// code can update the counts in between.
    /// </summary>
    public Dictionary<string, int> UserReconnectCounter = new Dictionary<string, int>();


    public bool IsOnlineBattle { get { return _IsOnlineBattle; } set { _IsOnlineBattle = value; } }
    /// <summary>
    /// Turning this on forces the battle offline, and turning IsFriendMatch on forces it online, so
    /// the flag set last wins. For example, setting IsFriendMatch and then IsTutorialBattle leaves
    /// _IsOnlineBattle false. Clearing either flag never changes _IsOnlineBattle back.
    /// </summary>
    public bool IsTutorialBattle
    {
        get { return _IsTutorialBattle; }
        set
        {
            _IsTutorialBattle = value;
            if (_IsTutorialBattle)
            {
                _IsOnlineBattle = false;
            }
        }
    }
    public bool IsCoopBattle { get { return _IsCoopBattle; } set { _IsCoopBattle = value; } }
    public bool IsFriendMatch
    {
        get
        {
            return _IsFriendMatch;
        }
        set
        {
            _IsFriendMatch = value;
            if (_IsFriendMatch)
            {
                _IsOnlineBattle = true;
            }
        }
    }
    /// <summary>
    /// Creates an empty database lazily when none is serialized, so callers never get null.
    /// PlayerId below reads the field directly and returns 0 instead of creating one.
    /// </summary>
    public BattleMemberDatabase MemberDatabase
    {
        get
        {
            if (_MemberDatabase == null)
            {
                _MemberDatabase = new BattleMemberDatabase();
            }
            return _MemberDatabase;
        }
    }
    public string BattleBGMName { get { return _BattleBGMName; } }
    public int PlayerId
    {
        get
        {
            if (_MemberDatabase == null)
            {
                return 0;
            }

            return _MemberDatabase.PlayerId;
        }
    }
    public bool IsBattleUpdate { get { return _IsBattleUpdate; } set { _IsBattleUpdate = value; } }
    /// <summary>
    /// 各チームの獲得スコア(BattleScoreManagerの勝利ポイント)
    /// </summary>
    public int ScoreRepublic { get { return BattleScoreManager.Instance.GetVictoryPoint(ChrDefine.UnitTeam.Republic); } }
    public int ScoreEmpire { get { return BattleScoreManager.Instance.GetVictoryPoint(ChrDefine.UnitTeam.Empire); } }
    /// <summary>
    /// Static so any code can pause without a reference. It reads false and ignores writes while no
    /// TimeController exists.
    /// </summary>
    public static bool IsPause
    {
        get
        {
            if (!TimeController.HasInstance())
            {
                return false;
            }

            return TimeController.Instance.IsPause;
        }
        set
        {
            if (!TimeController.HasInstance())
            {
                return;
            }

            TimeController.Instance.IsPause = value;

            // Clients only stop their local time. The online host also moves the shared step
            // between BattleMain and BattlePause, and only when the current step matches, so
            // pausing during another step such as BattleFinish leaves the step unchanged.
            if (!PhotonController.IsOnline || !PhotonController.IsHost)
            {
                return;
            }

            if (TimeController.Instance.IsPause && BattleProcessController.CheckProcess(BattleProcessStep.BattleMain))
            {
                BattleProcessController.Instance.SetProcess(BattleProcessStep.BattlePause);
            }
            else if (!TimeController.Instance.IsPause && BattleProcessController.CheckProcess(BattleProcessStep.BattlePause))
            {
                BattleProcessController.Instance.SetProcess(BattleProcessStep.BattleMain);
            }
        }
    }
    public static bool IsMasterBaseDestroyed
    {
        get
        {
            if (!HasInstance())
            {
                return false;
            }

            return Instance._IsMasterBaseDestroyed;
        }
        set
        {
            if (!HasInstance())
            {
                return;
            }

            Instance._IsMasterBaseDestroyed = value;
        }
    }
    /// <summary>
    /// Reports finished when no manager exists, so a torn-down battle counts as over. Otherwise a
    /// destroyed master base, a finished process or an error each make it true.
    /// </summary>
    public static bool IsBattleFinish
    {
        get
        {
            if (!HasInstance())
            {
                return true;
            }

            return Instance._IsMasterBaseDestroyed
                || BattleProcessController.IsBattleFinish
                || Instance.IsError;
        }
    }
    public bool IsError
    {
        get
        {
            return _IsError;
        }
        private set
        {
            _IsError = value;
        }
    }

    public int TutorialQuestID { get { return _TutorialQuestID; } set { _TutorialQuestID = value; } }

    public bool SkipMapView { get { return _SkipMapView; } set { _SkipMapView = value; } }
    public bool IsEndBattle { get { return _IsEndBattle; } set { _IsEndBattle = value; } }
    public bool IsEndBattleToRetry { get { return _IsEndBattleToRetry; } set { _IsEndBattleToRetry = value; } }


    //! カメラアニメーションの状態.
    public bool IsCameraAnimation { get { return _isCameraAnimation; } set { _isCameraAnimation = value; } }


    #region Process
    /// <summary>
    /// Adds the controllers every mode needs, then the mode-specific ones. BattleUIManager must be
    /// attached before the tutorial branch reads its VariableUIRoot, and the matching controllers
    /// must exist before RegisterProcess binds their methods.
    /// </summary>
    private void AttachNecessaryComponent()
    {
        TimeController.AttachToObject(gameObject, false);
        BattleConfig.AttachToObject(gameObject, false);
        BattleProcessController.AttachToObject(gameObject, false);
        BattleScoreManager.AttachToObject(gameObject, false);
        BattleUIManager.AttachToObject(gameObject, false);
        ParticleManager.AttachToObject(gameObject, false);
        AudioManager3D.AttachToObject(gameObject, false);
        WeaponManager.AttachToObject(gameObject, false);
        ObjectPlayer.AttachToObject(gameObject, false);
        BattleViolationStats.AttachToObject(gameObject, false);
        if (IsOnlineBattle)
        {
            // Online play keeps PhotonController on a child object named PUN. Random matching gets
            // MatchingController, and friend matches get MatchingRoomController instead.
            GameObject photonRoot = new GameObject("PUN");
            photonRoot.SetParent(gameObject, false);
            photonRoot.GetComponentSafe<PhotonController>();

            if (!IsFriendMatch)
            {
                MatchingController.AttachToObject(gameObject, false);
            }
            else
            {
                MatchingRoomController.AttachToObject(gameObject, false);
            }
        }

        if (IsTutorialBattle)
        {
            TutorialSystemManager.CreateInstance(BattleUIManager.Instance.VariableUIRoot);
        }
        if (IsCoopBattle)
        {
            CoopModeManager.AttachToObject(gameObject, false);
        }

        //! 出撃ソルジャーキャラクター管理の生成.
        CharacterSpawnManager.AttachToObject(gameObject, false);
    }

    /// <summary>
    /// Binds each step to its handler. BattlePause and BattleStaging have no handler and are only
    /// states the chain can sit in. Friend matches get no MemberIntroduction step, tutorials end
    /// through EndTutorial, and VSBattle exists only outside coop and tutorial. The mode flags must
    /// therefore be final before Initialize runs.
    /// </summary>
    private void RegisterProcess()
    {
        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.Initialize, BattleInitilaize);

        if (IsOnlineBattle)
        {
            if (IsFriendMatch)
            {
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.MatchingStarted, MatchingRoomController.Instance.TransitionMatchingRoom, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.MatchingFinish, MatchingRoomController.Instance.TeamSort, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestStartBattleAPI, MatchingRoomController.Instance.RequestStartBattle, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestStartBattleConfirmAPI, RequestStartBattleConfirmAPI, false);
            }
            else
            {
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.MatchingStarted, MatchingController.Instance.MatchingStart, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.MatchingFinish, MatchingController.Instance.MatchingFinish, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestStartBattleAPI, MatchingController.Instance.RequestStartBattle, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.MemberIntroduction, MemberIntroductionController.UpdateMain, false);
                BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestStartBattleConfirmAPI, RequestStartBattleConfirmAPI, false);
            }
            // Every online mode registers DisconnectedPhoton, which the error dialogs' buttons and
            // the score step both lead to.
            BattleProcessController.Instance.RegisterProcess(BattleProcessStep.DisconnectedPhoton, DisconnectPhotonServer, false);
        }
        else if (IsTutorialBattle)
        {
            BattleProcessController.Instance.RegisterProcess(BattleProcessStep.EndTutorial, TutorialSystemManager.FinishTutorial, false);
        }

        if (!IsCoopBattle && !IsTutorialBattle)
        {
            BattleProcessController.Instance.RegisterProcess(BattleProcessStep.VSBattle, VSBattleController.UpdateMain, false);
        }

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.TransitionQuest, StartQuestCoroutine, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.InitializedPlayer, CratePlayerInstance, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.LoadingResource, LoadingResource, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.StartMapView, StartMapView, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleSetting, BattleSetting, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleStart, BattleStart, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleMain, BattleMainUpdate, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattlePause);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleStaging);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleFinish, BattleFinish, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestEndBattleAPI, RequestEndBattleAPI, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestBattleResultAPI, RequestBattleResultAPI, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.RequestBattleScoreAPI, RequestBattleScoreAPI, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleResult, BattleResult, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.BattleError, BattleError, false);

        BattleProcessController.Instance.RegisterProcess(BattleProcessStep.Dispose, Dispose);
    }


    /// <summary>
    /// Repeats once per frame until the connection is gone. It stops when the controller no longer
    /// exists or reports disconnected. It holds off while two or more members remain and data is
    /// still unsent, and otherwise asks to disconnect again. It then picks the next step:
    /// BattleError after an error, BattleResult once BattleScoreAPI progress is recorded,
    /// EndTutorial in a tutorial, and otherwise the next registered step.
    /// </summary>
    private IEnumerator DisconnectPhotonServer()
    {
        while (true)
        {
            // Yields first, so even an already-disconnected controller costs one frame before
            // routing.
            yield return 0;

            if (PhotonController.Instance == null)
            {
                break;
            }

            if (PhotonController.MemberCount >= 2 && PhotonController.IsUnsent)
            {
                continue;
            }

            if (PhotonController.IsDisconnected)
            {
                break;
            }

            PhotonController.Instance.DisconnectServer();
        }

        if (IsError)
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattleError);
        }
        else if (MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.BattleScoreAPI))
        {
            BattleProcessController.Instance.SetProcess(BattleProcessStep.BattleResult);
        }
        else if (IsTutorialBattle)
        {
            BattleProcessController.Instance.SetProcess(BattleProcessStep.EndTutorial);
        }
        else
        {
            BattleProcessController.Instance.NextProcess();
        }
    }

    /// <summary>
    /// First step of the chain. It prepares the tutorial when needed and shows the matching dialog
    /// only for random online matching, not for friend matches.
    /// </summary>
    private void BattleInitilaize()
    {
        if (IsTutorialBattle)
        {
            TutorialSystemManager.Instance.Initialize();
        }

        if (!IsFriendMatch && IsOnlineBattle)
        {
            MatchingDialog.Instance.SetActive(true);
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Picks the deck and quest for the mode and hands them to a new quest state through
    /// BackGroundFrame.next_state. It then waits, frame by frame, until QuestMainMenu reports the
    /// quest start finished and the current state is a quest state with both character and asset
    /// bundles loaded.
    /// </summary>
    private IEnumerator StartQuestCoroutine()
    {
        int mapId = 0;
        int partId = 0;
        int questLevel = 2;
        int questId = 0;
        int[] tempdeck;
        if (PhotonController.IsOnline)
        {
            tempdeck = MemberDatabase.GetUsePlayerIds();
            questId = BattleConfig.Instance.FieldId;
        }
        else if (IsTutorialBattle)
        {
            tempdeck = TutorialSystemManager.Instance.TutorialTrnMonsterIDs.ToArray();
            questId = _TutorialQuestID;
        }
        else
        {
            // Offline non-tutorial play takes the deck from the developer settings and puts the
            // lobby character's index in the first slot. int.Parse throws FormatException if that
            // index is not a number.
            tempdeck = DevelopPlayerSettings.instance.battleViewerSetting.entries;
            tempdeck[0] = int.Parse(LobbyCharacterManager.Instance.ShowChar.MstData.index);

            questId = DevelopPlayerSettings.instance.questId;
        }
        QuestCheckTelegram telegram = new QuestCheckTelegram();
        telegram.mapid = mapId;
        telegram.partid = partId;
        telegram.questid = questId;
        telegram.quest_level = questLevel;
        telegram.freeDeck = tempdeck;

        BackGroundFrame.next_state = new LLState_Quest(telegram);

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        while (true)
        {
            if (!QuestMainMenu.FinishStartQuest)
            {
                yield return wait;

                continue;
            }

            // The cast gives null until a quest state is current, which keeps the loop waiting.
            LLState_Quest state = BackGroundFrame.getInstance().state as LLState_Quest;

            if (state != null && state.isCharacterBundleLoaded && state.isAssetBundleLoaded)
            {
                break;
            }

            yield return wait;
        }
        //! クエストマスク閉じる
        ScreenMaskController.setActive(false,ScreenMaskKey);
        //! ｸｴｽﾄ用ﾊﾟｰﾃｨｸﾙ呼び出し.
        ParticleManager.Instance.Preparation("Common");

        // Same handshake as the later steps: record own progress, hold non-hosts, and let the host
        // wait for all members before advancing.
        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.FinishStartQeust);

        // An online non-host never leaves this loop unless it becomes host, so it does not call
        // NextProcess itself.
        while (PhotonController.IsOnline && !PhotonController.IsHost)
        {
            yield return 0;
        }

        while (!MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.FinishStartQeust))
        {
            yield return 0;
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Prepares ObjectPlayer for the member count and requests a load for each member by its
    /// 1-based position as a string ("1", "2", up to BattleMemberCount). It waits until
    /// ObjectPlayer holds that many players, then clears the quest loading indicator and does the
    /// progress handshake.
    /// </summary>
    private IEnumerator CratePlayerInstance()
    {
        CharacterLoadManager.AttachToObject(gameObject, false);
        ObjectPlayer.Instance.Initialize(MemberDatabase.BattleMemberCount);

        for (int i = 1; i <= MemberDatabase.BattleMemberCount; i++)
        {
            CharacterLoadManager.Instance.PlayerLoad(i.ToString());
        }

        while (ObjectPlayer.Instance.Count < MemberDatabase.BattleMemberCount)
        {
            yield return 0;
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.LoadedPlayer);

        LoadBase.isLoading(false, LLState_Quest.loadingkey);
        LoadBase.isLoadingTips(false, LLState_Quest.loadingkey, TipsData.typeCode.all);

        while (PhotonController.IsOnline && !PhotonController.IsHost)
        {
            yield return 0;
        }

        while (!MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.LoadedPlayer))
        {
            yield return 0;
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Sends the start-battle confirmation for the current room and rule and waits for the reply.
    /// The room comes from MatchingController when it exists, and otherwise from
    /// MatchingRoomController.
    /// </summary>
    private IEnumerator RequestStartBattleConfirmAPI()
    {
        LoadJsons_StartBattleUserConfirm loadjson_StartBattle = gameObject.ReAddingComponent<LoadJsons_StartBattleUserConfirm>();

        loadjson_StartBattle.RoomId = MatchingController.HasInstance()
            ? MatchingController.Instance.RoomInfo.roomId : MatchingRoomController.Instance.RoomInfo.roomId;

        loadjson_StartBattle.Rule_Id = BattleConfig.Instance.RuleId;

        while (!loadjson_StartBattle.isLoaded())
        {
            yield return 0;
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.FinishStartBattleComfirm);

        // This step is only registered for online modes, so here it waits on host status alone.
        while (!PhotonController.IsHost)
        {
            yield return 0;
        }

        while (!MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.FinishStartBattleComfirm))
        {
            yield return 0;
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Loads the prefabs the battle will spawn: both teams' soldiers, the turret prefab if a turret
    /// controller exists, and every general in coop. It also loads the large unit for the owner and
    /// each listed player when online, both tutorial generals in a tutorial, or the local player's
    /// unit offline. VS battles also wait until VSBattleSetting is available before the progress
    /// handshake.
    /// </summary>
    private IEnumerator LoadingResource()
    {
        StepLoaderController.instance.Next();

        CharacterLoadManager.Instance.RelocationPlayer();
        
        LLState_Quest state = BackGroundFrame.getInstance().state as LLState_Quest;

        // Waits for the turn controller to report ready before turning off the battle panel and
        // preparing effects and audio.
        while (!BattleTurnController.GetInstance().WaitstatusIsReady)
        {
            yield return 0;
        }

        BattleObjectController.Instance.OffBattlePanel();

        ParticleManager.Instance.Preparation();
        AudioManager3D.Instance.Preparation();

        CharacterLoadManager.Instance.LoadCharacterPrefab(BattleConfig.Instance.GetSoldierId(ChrDefine.UnitTeam.Republic), null);
        CharacterLoadManager.Instance.LoadCharacterPrefab(BattleConfig.Instance.GetSoldierId(ChrDefine.UnitTeam.Empire), null);

        if (TurretController.Instance != null)
        {
            TurretController.Instance.LoadCharacterPrefab();
        }

        if (IsCoopBattle)
        {
            foreach (var id in BattleConfig.Instance.AllGeneralMasterId)
            {
                CharacterLoadManager.Instance.LoadCharacterPrefab(id, null);
            }
        }

        if (PhotonController.IsOnline)
        {
            // Online, the owner's profile unit is requested in addition to the unit of each player
            // from the list.
            CharacterLoadManager.Instance.LoadCharacterPrefab(ParameterUserProfile.OwnerProfile.useLargeInventoryId.ToString(), null);
            PlayerCore[] list = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < list.Length; ++i)
            {
                CharacterLoadManager.Instance.LoadCharacterPrefab(list[i].UseLargeTelmerioId, null);
            }
        }
        else if (IsTutorialBattle)
        {
            CharacterLoadManager.Instance.LoadCharacterPrefab(TutorialSystemManager.Instance.UseRepublicGeneral, null);
            CharacterLoadManager.Instance.LoadCharacterPrefab(TutorialSystemManager.Instance.UseEmpireGeneral, null);
        }
        else
        {
            CharacterLoadManager.Instance.LoadCharacterPrefab(ObjectPlayer.Instance.PlayableChar.UseLargeTelmerioId, null);
        }

        if (!IsCoopBattle && !IsTutorialBattle)
        {
            while (BattleConfig.Instance.VSBattleSetting == null)
            {
                yield return 0;
            }
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.FinishLoadResource);

        while (PhotonController.IsOnline && !PhotonController.IsHost)
        {
            yield return 0;
        }

        while (!MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.FinishLoadResource))
        {
            yield return 0;
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Applies the saved battle graphics quality and plays the map fly-over camera unless
    /// SkipMapView is set. It then points the camera at the local team's default view and does the
    /// progress handshake.
    /// </summary>
    private IEnumerator StartMapView()
    {
        var savesetting = LocationDefault<BackGroundFrame>.getSaveInstance();
        var settings = savesetting.Read<Savedata_OtherSettings>();
        if (settings == null)
        {
            settings = new Savedata_OtherSettings();
        }
        //! セーブから読み込んだデータの妥当性を確認
        if (settings.graphic_quality_b >= 0 && settings.graphic_quality_b <= 3)
        {
            APEvent_Lobby_Other.ChangeGraphics(settings.graphic_quality_b);
        }
        else
        {
            Debug.Log("セーブデータがありません。低画質で設定します");
            APEvent_Lobby_Other.ChangeGraphics(0);
        }

        if (!_SkipMapView)
        {
            // The camera order name is built from parts. With map parameter "x" it becomes
            // "map_view_x_e" on the Empire side or "map_view_x_r" otherwise. Tutorial quest 3
            // gives "map_view_tutorial_3". With no field controller, element or parameter it stays
            // "map_view".
            string cameraorder = "map_view";

            if (!IsTutorialBattle)
            {
                if (BattleFieldController.instance != null)
                {
                    UriElement element = BattleFieldController.instance.element;

                    if (element != null)
                    {
                        // Reads the third include parameter, so the element must have at least
                        // three.
                        string param = element.include_parameters[2];

                        if (param != null)
                        {
                            cameraorder += "_";
                            cameraorder += param;

                            if (ObjectPlayer.Instance.IsTeam(ChrDefine.UnitTeam.Empire))
                            {
                                cameraorder += "_e";
                            }
                            else
                            {
                                cameraorder += "_r";
                            }
                        }
                    }
                }
            }
            else
            {
                cameraorder = string.Format("{0}_tutorial_{1}", cameraorder, _TutorialQuestID);
            }

            new CameraEntity_TargetTelegram().Set(cameraorder, gameObject);

            while (!CameraController.IsFinish)
            {
                yield return 0;
            }

            // After the camera sequence reports finished, two more seconds pass before the view
            // moves on.
            yield return new WaitForSeconds(2.0f);
        }

        FieldInterface.getInstance().SetCam();
        if (ObjectPlayer.Instance.IsTeam(ChrDefine.UnitTeam.Republic))
        {
            new CameraEntity_TargetTelegram().Set(CameraEntity_Default.CameraOrder.republic_cam.ToString(), FieldInterface.getInstance().m_camera_marker);
        }
        else
        {
            new CameraEntity_TargetTelegram().Set(CameraEntity_Default.CameraOrder.empire_cam.ToString(), FieldInterface.getInstance().m_camera_marker);
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.FinishMapView);

        while (PhotonController.IsOnline && !PhotonController.IsHost)
        {
            yield return 0;
        }

        while (!MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.FinishMapView))
        {
            yield return 0;
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Sets up in-battle UI and networking for the local player, waits for the map background table
    /// and adds team markers. It then builds each team's non-General build points and deploys
    /// turrets before the final handshake.
    /// </summary>
    private IEnumerator BattleSetting()
    {
        // Shows the connect indicator under ConnectionObject during setup. BattleStart hides it
        // again.
        GameObject rescont = GameObject.Find("ConnectionObject");
        GameObject connectionObj = null;
        if (rescont != null)
        {
            connectionObj = rescont.FindDeep("connect");
        }
        if (connectionObj != null)
        {
            connectionObj.SetActive(true);
        }

        FactoryPrefabFromAssetBundle instance = new FactoryPrefabFromAssetBundle();
        // Loads the sub-pilot image atlas. If the result is null, only an error is logged and the
        // full-burst cut-in gets no pilot image, skill name or team tag.
        StartCoroutine(instance.loadAsync("CommonIcon", ObjectPlayer.Instance.PlayableChar.SubPilotInfo.Mst.img, true, true));

        while (instance.isLoaded == false)
        {
            yield return 0;
        }

        if (instance.LoadAsyncResult == null)
        {
            Debug.LogError("Not Find SubPilot Atlas Resouce. Name:"
                + ObjectPlayer.Instance.PlayableChar.SubPilotInfo.Mst.img);
        }
        else
        {
            // The loaded atlas is parented to this object, so it is destroyed along with it.
            instance.LoadAsyncResult.transform.SetParent(transform);
            UIViewByFullBurstCutin fullBurstUI = BattleUIManager.Instance.GetOnlyUI<UIViewByFullBurstCutin>();
            fullBurstUI.UseSubPilotImg = ObjectPlayer.Instance.PlayableChar.SubPilotInfo.Mst.img;
            fullBurstUI.UseActiveSkillName = ObjectPlayer.Instance.PlayableChar.ActiveSkillInfo.name;
            // Team tag for the cut-in: "blue" for Republic, "red" for any other team.
            fullBurstUI.OwnTeam = ObjectPlayer.Instance.PlayableChar.OwnTeam == ChrDefine.UnitTeam.Republic ? "blue" : "red";
        }

        AudioManager3D.Instance.Listener = ObjectPlayer.Instance.PlayableChar.gameObject;
        BreakBaseCountController.Instance.CreateBaseUIObject();
        BreakTelmerioCountController.Instance.CreateBaseUIObject();

        if (VirtualPadController.Instance != null)
        {
            VirtualPadController.Instance.Initialize();
        }

        if (SoldierRootController.Instance != null)
        {
            SoldierRootController.Instance.Initialize();
        }

        if (GeneralRootController.Instance != null)
        {
            GeneralRootController.Instance.Initialize();
        }

        // Outside tutorials, each player is registered with zero reconnects. Dictionary.Add throws
        // on a repeated nickname, so nicknames must be unique and this step must run only once per
        // manager. Retry limits come from the first retry setting entry, which must exist.
        if (!IsTutorialBattle)
        {
            PlayerCore[] list = ObjectPlayer.Instance.GetPlayerList();

            for (int i = 0; i < list.Length; ++i)
            {
                PlayerCore player = list[i];
                UserReconnectCounter.Add(player.NickName, 0);
            }

            RetrySettingInfo[] infos = RetrySettingInfoGetter.GetRetrySettingInfo();
            PhotonController.Instance.MaxRetryCount = infos[0].retryMax;
            PhotonController.Instance.MaxRetryInCount = infos[0].retryInMax;
            PhotonController.Instance.RTTLimit = infos[0].RTT;
        }

        if (AssetBundleDLFromXML.instance != null)
        {
            // MapName must have at least three characters. The loop waits until the XML table for
            // that background has loaded, or until the downloader instance goes away.
            string bgEntryString = FieldInterface.getInstance().MapName.Substring(0, 3);
            bgEntryString = "BG_" + bgEntryString;	//XMLのテーブル名としてMapNameを用いると頭に"SD_"が付いてしまうので先頭3文字は落として加算
            while (AssetBundleDLFromXML.instance != null && AssetBundleDLFromXML.instance.table(bgEntryString) == null)
            {
                yield return true;
            }
        }

        // HPバー周りの処理
        PlayerCore[] playerList = ObjectPlayer.Instance.GetPlayerList();
        for (int i = 0; i < playerList.Length; ++i)
        {
            PlayerCore player = playerList[i];
            if (player == null)
            {
                continue;
            }

            //自分は出さないように
            if (ObjectPlayer.Instance.PlayableChar.UniqueID == player.UniqueID)
            {
                continue;
            }

            // Every other player gets a team marker on the Layer3D layer, scaled by 5 and anchored
            // 1.8 units above them.
            UIViewByTeamMarker hpReference = BattleUIManager.Instance.RegisterUI<UIViewByTeamMarker>(gameObject.name, "Layer3D");
            hpReference.Target = player;
            hpReference.SetScale(Vector3.one * 5.0f);
            hpReference.OffsetAnchor = Vector3.up * 1.8f;
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.BattleSetting);

        while (PhotonController.IsOnline && !PhotonController.IsHost)
        {
            yield return 0;
        }

        //! 砲台の生成
        string BuildPrefabFileName = "EHC_" + BaseController.eBuildType.Base.ToString() + "Builder" + FieldInterface.getInstance().MapName;
        // The base builder effect name combines the base build type with the map name, and
        // building waits until that pooled effect has loaded.
        ParticlePooler BuildPrefab = ParticleManager.ParticlePoolingList[BuildPrefabFileName];

        while (!BuildPrefab.IsLoaded)
        {
            yield return 0;
        }

        //Baseだけ先に作る
        foreach (var buildpoint in BuildPointController.Instance.GetBuildPointList(ChrDefine.UnitTeam.Republic))
        {
            if (buildpoint.BuildType == BaseController.eBuildType.General)
            {
                continue;
            }

            // General build points are skipped. Every other point on both sides is built
            // immediately with the same arguments.
            buildpoint.ExecuteBuild(0, -999, true, 12.0f);
        }

        foreach (var buildpoint in BuildPointController.Instance.GetBuildPointList(ChrDefine.UnitTeam.Empire))
        {
            if (buildpoint.BuildType == BaseController.eBuildType.General)
            {
                continue;
            }

            buildpoint.ExecuteBuild(0, -999, true, 12.0f);
        }

        // Turrets are deployed only when a turret point controller is present.
        if (TurretPointController.Instance)
        {
            foreach (var turretpoint in TurretPointController.Instance.GetTurretPointList())
            {
                turretpoint.Deploy(0, true, 12.0f);
            }
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.BattleSetting);

        while (PhotonController.IsOnline && !PhotonController.IsHost)
        {
            yield return 0;
        }

        while (!MemberDatabase.CheckProgressAllClear(BattleMemberDatabase.MemberProgress.BattleSetting))
        {
            yield return 0;
        }


        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Hides the connect indicator and the mask, swaps the previous BGM for the map's battle BGM,
    /// and waits for the start banner to close. It then enables the battle panel and minimap and
    /// resets the timer.
    /// </summary>
    private IEnumerator BattleStart()
    {
        GameObject connectionObj = null;
        GameObject rescont = GameObject.Find("ConnectionObject");
        if (rescont != null)
        {
            connectionObj = rescont.FindDeep("connect");
        }
        if (connectionObj != null)
        {
            connectionObj.SetActive(false);
        }

        ScreenMaskController.setActive(false, ScreenMaskKey);

        SystemBase<AudioManager2>.Instance.StopBGM(1.0f);

        // The BGM name uses the map name's first three characters, the same prefix BattleSetting
        // used for the background table.
        _BattleBGMName = "BGM_BATTLE_{0}".Replacement(FieldInterface.getInstance().MapName.Substring(0, 3));
        AudioManager3D.Instance.ReqBGM(_BattleBGMName);

        UIViewbyBattleStart startUI = BattleUIManager.Instance.RegisterUI<UIViewbyBattleStart>("BattleStart");

        if (startUI != null)
        {
            while (startUI.ActiveUI)
            {
                yield return 0;
            }
        }

        BattleObjectController.Instance.OnBattlePanel();
        BattleUIManager.Instance.GetOnlyUI<UIViewByMiniMapIcon>().SetActive(true);
        TimeController.Instance.TimeReset();

        // Online games mark the timer as synchronized; offline it is left unsynchronized.
        if (PhotonController.IsOnline)
        {
            TimeController.Instance.IsTimeSync = true;
        }

        if (IsTutorialBattle)
        {
            TutorialSystemManager.Instance.StartTutorial(_TutorialQuestID);
        }
        else if (!IsCoopBattle)
        {
            bool onlyPlayer = true;
            foreach (var pl in ObjectPlayer.Instance.GetHostilePlayers())
            {
                if (pl.CheckChrFlag((uint)ChrDefine.CheckFlag.Retire))
                {
                    continue;
                }
                onlyPlayer = false;
            }
            if (onlyPlayer)
            {
                BattleScoreManager.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.DisConnection;
                BattleSettled();
                yield break;
            }
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.BattleStart);
                     
        //! 違反記録をﾘｾｯﾄ.
        BattleViolationStats.ResetStats();

        // Moves to BattleMain with the not-synced call rather than the handshake used by earlier
        // steps.
        BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattleMain);
    }

    /// <summary>
    /// Polls the timer on each frame. Under 60 seconds it shows the FewRemainingTime message and
    /// switches to the last BGM once. At 0 or below it records TimeUp and moves to BattleFinish.
    /// Other endings, such as BattleSettled, change the step from outside this loop.
    /// </summary>
    private IEnumerator BattleMainUpdate()
    {
        while (true)
        {
            if (TimeController.Instance.RemainingTime <= 0.0f)
            {
                BattleScoreManager.Instance.FinishReason = LoadJsons_EndBattle.FinishReason.TimeUp;
                break;
            }

            if (TimeController.Instance.RemainingTime < 60.0f && !_FewRemainingTime)
            {
                _FewRemainingTime = true;
                UIViewByInformation messageUI = BattleUIManager.Instance.GetOnlyUI<UIViewByInformation>();
                messageUI.MessageIndex = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "FewRemainingTime");
                messageUI.SetActive(true);

                _BattleBGMName = "BGM_BATTLE_LAST";
                AudioManager3D.Instance.PlayAfterStopBGM(_BattleBGMName, 1.0f);
            }

            yield return 0;
        }

        BattleProcessController.Instance.SetProcess(BattleProcessStep.BattleFinish);
    }

    /// <summary>
    /// Only the online host reports the end of battle. Other clients and offline games skip the
    /// request and its progress entry and go straight to the next step. The report carries the
    /// finish reason, winner, remaining bases, team scores, whole seconds left and per-player lists
    /// keyed by nickname.
    /// </summary>
    private IEnumerator RequestEndBattleAPI()
    {
        if (PhotonController.IsOnline && PhotonController.IsHost)
        {
            LoadJsons_EndBattle loadJsonEB = gameObject.ReAddingComponent<LoadJsons_EndBattle>();
            loadJsonEB.RoomId = MatchingController.HasInstance()
                ? MatchingController.Instance.RoomInfo.roomId : MatchingRoomController.Instance.RoomInfo.roomId;
            loadJsonEB.ResultType = BattleScoreManager.Instance.FinishReason;
            loadJsonEB.WinnerTeamNum = BattleScoreManager.Instance.WinnerTeam;
            loadJsonEB.RemainingEmpireBase = BreakBaseCountController.Instance.GetBaseSpriteListCount(ChrDefine.UnitTeam.Empire);
            loadJsonEB.RemainingRepublicBase = BreakBaseCountController.Instance.GetBaseSpriteListCount(ChrDefine.UnitTeam.Republic);
            loadJsonEB.EmpireScore = BattleScoreManager.Instance.GetVictoryPoint(ChrDefine.UnitTeam.Empire);
            loadJsonEB.RepublicScore = BattleScoreManager.Instance.GetVictoryPoint(ChrDefine.UnitTeam.Republic);
            // The cast drops the fraction: 12.9 seconds left is sent as 12.
            loadJsonEB.RemainingTime = (int)TimeController.Instance.RemainingTime;
            // Each list appends one nickname and value per player, ending in a comma, then removes
            // the last character so the list does not end with a comma. This needs at least one
            // player, and the builder is emptied before the next list starts.
            StringBuilder sb = new StringBuilder();
            PlayerCore[] playerList = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList.Length; ++i)
            {
                PlayerCore player = playerList[i];
                sb.Append("{0}:{1},".Replacement(player.NickName, player.UseRepaierItemCnt));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.User_Use_Repair_Cnt = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            PlayerCore[] playerList2 = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList2.Length; ++i)
            {
                PlayerCore player = playerList2[i];
                sb.Append("{0}:{1},".Replacement(player.NickName, player.ScoreCtrl.KillZoidCount));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.Kill = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            PlayerCore[] playerList3 = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList3.Length; ++i)
            {
                PlayerCore player = playerList3[i];
                sb.Append("{0}:{1},".Replacement(player.NickName, player.ScoreCtrl.DeathCount));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.Death = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            PlayerCore[] playerList4 = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList4.Length; ++i)
            {
                PlayerCore player = playerList4[i];
                sb.Append("{0}:{1},".Replacement(player.NickName, player.ScoreCtrl.GiveDamage));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.Damage = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            PlayerCore[] playerList5 = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList5.Length; ++i)
            {
                PlayerCore player = playerList5[i];
                sb.Append("{0}:{1},".Replacement(player.NickName, player.ScoreCtrl.KillSoldierCount));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.S_Kill = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            PlayerCore[] playerList6 = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList6.Length; ++i)
            {
                PlayerCore player = playerList6[i];
                // Support times are cast to int, dropping any fraction.
                sb.Append("{0}:{1},".Replacement(player.NickName, (int)player.ScoreCtrl.SupportSoldierTime));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.S_Support = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            PlayerCore[] playerList7 = ObjectPlayer.Instance.GetPlayerList();
            for (int i = 0; i < playerList7.Length; ++i)
            {
                PlayerCore player = playerList7[i];
                sb.Append("{0}:{1},".Replacement(player.NickName, (int)player.ScoreCtrl.SupportZoidTime));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.P_Support = sb.ToString();
            sb = sb.Remove(0, sb.Length);
            // Reconnect counts come from UserReconnectCounter in the dictionary's enumeration
            // order, not in player list order. At least one entry is needed for the trailing-comma
            // removal.
            foreach (var player in UserReconnectCounter)
            {
                sb.Append("{0}:{1},".Replacement(player.Key, player.Value));
            }
            sb = sb.Remove(sb.Length - 1, 1);
            loadJsonEB.RetryCount = sb.ToString();


            while (!loadJsonEB.isLoaded())
            {
                yield return 0;
            }

            MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.EndBattleAPI);
        }

        BattleProcessController.Instance.NextProcess();
    }

    /// <summary>
    /// Unless ending for retry, fetches the battle result for the room, marks it received and hands
    /// the first entry to ResultController. LINQ First throws if the response holds no entries. The
    /// score step follows through the not-synced switch.
    /// </summary>
    private IEnumerator RequestBattleResultAPI()
    {
        if (!_IsEndBattleToRetry)
        {
            LoadJsons_GetBattleResult loadJsonGBR = gameObject.ReAddingComponent<LoadJsons_GetBattleResult>();
            loadJsonGBR.RoomId = MatchingController.HasInstance()
                ? MatchingController.Instance.RoomInfo.roomId : MatchingRoomController.Instance.RoomInfo.roomId;

            while (!loadJsonGBR.isLoaded())
            {
                yield return 0;
            }

            _IsGetBattleResult = true;

            BattleResultData data = loadJsonGBR.GetAll().First().Value;
            ResultController.Instance.SetUpResultParam(data);
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.BattleResultAPI);

        BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.RequestBattleScoreAPI);
    }

    /// <summary>
    /// Mirrors the result step for the score. It then moves to DisconnectedPhoton, which goes to
    /// BattleResult because BattleScoreAPI progress is now recorded.
    /// </summary>
    private IEnumerator RequestBattleScoreAPI()
    {
        if (!_IsEndBattleToRetry)
        {
            LoadJsons_GetBattleScore loadJsonGBS = gameObject.ReAddingComponent<LoadJsons_GetBattleScore>();
            loadJsonGBS.RoomId = MatchingController.HasInstance()
                ? MatchingController.Instance.RoomInfo.roomId : MatchingRoomController.Instance.RoomInfo.roomId;

            while (!loadJsonGBS.isLoaded())
            {
                yield return 0;
            }

            _IsGetBattleScore = true;

            BattleScoreData data = loadJsonGBS.GetAll().First().Value;
            ResultController.Instance.SetBattleScore(data);
        }

        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.BattleScoreAPI);

        BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
    }

    /// <summary>
    /// Runs when the battle ends. It sends violation data outside tutorials and waits until the
    /// warning UI and the manager's camera-animation flag are both off. It then disposes players
    /// and weapons, returns the camera to the own team's view and waits for the Complete banner.
    /// </summary>
    private IEnumerator BattleFinish()
    {
        if (!IsTutorialBattle)
        {
            BattleViolationStats.SendViolationData();
        }

        UIViewByWarning wraningUI = BattleUIManager.Instance.GetOnlyUI<UIViewByWarning>();

        while (wraningUI.ActiveUI || SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsCameraAnimation)
        {
            yield return 0;
        }

        ObjectPlayer.Instance.ExecuteDisposeOfPlayer();

        if (WeaponManager.HasInstance())
        {
            WeaponManager.Instance.Dispose();
            WeaponManager.RemoveSelfImmediate();
        }

        //! 自陣営のカメラに移る.
        if (ObjectPlayer.Instance.PlayableChar.OwnTeam == ChrDefine.UnitTeam.Republic)
        {
            new CameraEntity_TargetTelegram().Set(CameraEntity_Default.CameraOrder.republic_cam.ToString(), FieldInterface.getInstance().m_camera_marker);
        }
        else
        {
            new CameraEntity_TargetTelegram().Set(CameraEntity_Default.CameraOrder.empire_cam.ToString(), FieldInterface.getInstance().m_camera_marker);
        }

        UIViewByComplete compUI = BattleUIManager.Instance.RegisterUI<UIViewByComplete>("Complete");

        while (compUI != null && compUI.ActiveUI)
        {
            yield return 0;
        }
        
        MemberDatabase.SetProgress(BattleMemberDatabase.MemberProgress.BattleFinsh);
        // Online, resumes the chain after the last finished piece: score received goes to
        // DisconnectedPhoton, result received goes to the score request, IsEndBattle goes to the
        // result request, and otherwise the end-battle report comes first. Offline games go
        // directly to BattleResult.
        if (SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle)
        {
            if (_IsGetBattleScore)
            {
                BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
            }
            else if (_IsGetBattleResult)
            {
                BattleProcessController.Instance.SetProcess(BattleProcessStep.RequestBattleScoreAPI);
            }
            else if (_IsEndBattle)
            {
                BattleProcessController.Instance.SetProcess(BattleProcessStep.RequestBattleResultAPI);
            }
            else
            {
                BattleProcessController.Instance.SetProcess(BattleProcessStep.RequestEndBattleAPI);
            }
        }
        else
        {
            BattleProcessController.Instance.SetProcess(BattleProcessStep.BattleResult);
        }
    }

    /// <summary>
    /// Shows the outcome. It hides the field and battle UI and disables quest input, then maps the
    /// server's result code to the Clear banner, jingle, BGM and result camera.
    /// </summary>
    private IEnumerator BattleResult()
    {
        if (FieldInterface.getInstance() != null)
        {       //acb内にてフィールドが格納されているため、表示を見送る
            FieldInterface.getInstance().gameObject.SetActive(false);
        }

        ObjectPlayer.Instance.PlayableChar.SetActive(true);

        BattleObjectController.Instance.OffBattlePanel();

        BattleUIManager.Instance.Hide(60);

        LocationEntityBase<QuestMainMenu>.getInstance().fieldInput = false;
        LocationEntityBase<QuestMainMenu>.getInstance().menuInput = false;
        LocationEntityBase<QuestMainMenu>.getInstance().isBattle = false;

        // With no result from the server, a dialog built from the comma-separated
        // BattleResultNotGet message is shown, and closing it returns to the boot state.
        if (ResultController.Instance.BattleResult == null)
        {
                DialogController.setActive(
                    Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "BattleResultNotGet").Split(new char[] { ',' }),
                    () =>
                    {
                        DialogController.setActive(false);
                        BackGroundFrame.next_state = new LLState_BootFrame(true);
                    });
                         
            yield break;
        }

        UIViewByClear clearUI = BattleUIManager.Instance.RegisterUI<UIViewByClear>("Clear");

        int result = ResultController.Instance.BattleResult.result;
        bool isWinner = false;
        // Win, PERFECT and Dominant count as a win and Draw as a draw. The listed losing reasons
        // and any unknown code fall through to Lose.
        switch ((UIViewByResultView.ResultReason)result)
        {
            case UIViewByResultView.ResultReason.Win:
            case UIViewByResultView.ResultReason.PERFECT:
            case UIViewByResultView.ResultReason.Dominant:
                clearUI.Result = UIViewByClear.BattleResult.Win;
                isWinner = true;
                break;

            case UIViewByResultView.ResultReason.Draw:
                clearUI.Result = UIViewByClear.BattleResult.Draw;
                break;

            case UIViewByResultView.ResultReason.Lose:
            case UIViewByResultView.ResultReason.Recessive:
            case UIViewByResultView.ResultReason.Disconnection:
            case UIViewByResultView.ResultReason.Surrender:
            case UIViewByResultView.ResultReason.INVALID:

            default:
                clearUI.Result = UIViewByClear.BattleResult.Lose;
                isWinner = false;
                break;
        }

        AudioManager3D.Instance.StopBGM();
        if (isWinner)
        {
            AudioManager3D.Instance.ReqBGMIntro("BGM_BATTLE_WIN", "SYS_JINGLE_WIN");
        }
        else
        {
            AudioManager3D.Instance.ReqBGMIntro("BGM_BATTLE_LOSE", "SYS_JINGLE_LOSE");
        }

        new CameraEntity_TargetTelegram().Set(isWinner ? CameraEntity_Default.CameraOrder.result_win.ToString()
                                                        : CameraEntity_Default.CameraOrder.result_lose.ToString(),
                                                        ObjectPlayer.Instance.PlayableChar.gameObject, gameObject);
    }

    /// <summary>
    /// Tears the battle down after an error. It clears the quest loading indicator and waits for
    /// the quest screens, the background frame and the turn controller. Then, under its own loading
    /// mask, it disconnects and clears units, bases, field, weapons and players. Finally it
    /// restores the saved graphics quality, removes this object and picks the next state.
    /// </summary>
    private IEnumerator BattleError()
    {
        LoadBase.isLoading(false, LLState_Quest.loadingkey);
        LoadBase.isLoadingTips(false, LLState_Quest.loadingkey, TipsData.typeCode.all);

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // Keeps waiting only while both quest locations exist and neither has finished. If either
        // is missing or finished, the coroutine moves on.
        while (LocationEntityBase<Quest>.getInstance() != null && !LocationEntityBase<Quest>.getInstance().isProgressFinish
            && LocationEntityBase<QuestMainMenu>.getInstance() != null && !LocationEntityBase<QuestMainMenu>.getInstance().isProgressFinish)
        {
            yield return wait;
        }


        if (BattleTurnController.instance != null)
        {
            BattleTurnController.steploaderWait(false);
        }

        while (!LocationEntityBase<BackGroundFrame>.getInstance().isProgressFinish
            || (BattleTurnController.GetInstance() != null && !BattleTurnController.GetInstance().WaitstatusIsReady))
        {
            yield return wait;
        }


        SetBattleLoadingMask();
        yield return 0;

        // From here on the battle counts as offline and in error, so IsBattleFinish is true and
        // the error handlers return early.
        _IsOnlineBattle = false;
        _IsError = true;

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (UnitController.Instance != null)
        {
            UnitController.Instance.UnitAllClear();
        }

        if (BaseController.Instance != null)
        {
            BaseController.Instance.BaseAllClear();
        }

        if (FieldInterface.getInstance() != null)
        {
            FieldInterface.getInstance().gameObject.RemoveSelfImmediate();
        }

        if (WeaponManager.HasInstance())
        {
            WeaponManager.Instance.Dispose();
            WeaponManager.RemoveSelfImmediate();
        }

        if (ObjectPlayer.HasInstance())
        {
            ObjectPlayer.Instance.Dispose();
        }

        ClearBattleLoadingMask();

        if (AudioManager3D.HasInstance() && AudioManager3D.Instance.gameObject != null)
        {
            AudioManager3D.Instance.StopBGM();
        }

        var savesetting = LocationDefault<BackGroundFrame>.getSaveInstance();
        var settings = savesetting.Read<Savedata_OtherSettings>();
        if (settings == null)
        {
            settings = new Savedata_OtherSettings();
        }
        //! セーブから読み込んだデータの妥当性を確認して、画質を設定
        if (settings.graphic_quality >= 0 && settings.graphic_quality <= 3)
        {
            APEvent_Lobby_Other.ChangeGraphics(settings.graphic_quality);
        }
        else
        {
            Debug.Log("セーブデータがありません。中画質で設定します");
            APEvent_Lobby_Other.ChangeGraphics(1);
        }

        gameObject.RemoveSelfImmediate();

        if (LocationEntityBase<Lobby>.getInstance() != null)
        {
            LocationEntityBase<Lobby>.getInstance().IsAssetBundleCheckingOrNearTimeChecked = true;
        }

        ScreenMaskController.setActive(false, ScreenMaskKey);

        // Timeout errors return to the lobby, and every other error path keeps the default and
        // returns to the title.
        if (_ErrorReturnTitle)
        {
            BackGroundFrame.next_state = new LLState_BootFrame(true);
        }
        else
        {
            BackGroundFrame.next_state = new LLState_Lobby(null, null);
        }
    }

    private void ResultInitialize()
    {
        ResultController.Instance.Initialize();
    }

    /// <summary>
    /// True when each resource manager that exists has finished loading. A manager that was never
    /// attached counts as loaded.
    /// </summary>
    private bool LoadedResource()
    {
        return (!ParticleManager.HasInstance() || ParticleManager.Instance.IsLoaded)
            && (!SingletonByMonoBehaviour<AudioManager3D>.HasInstance() || AudioManager3D.Instance.IsLoaded)
            && (!CharacterLoadManager.HasInstance() || CharacterLoadManager.Instance.IsLoaded)
            && (!WeaponManager.HasInstance() || WeaponManager.Instance.IsLoaded);
    }

    #endregion Process

    #region Loading

    /// <summary>
    /// Raises the battle loading indicator and calls ScreenAlpha with target 1.
    /// ClearBattleLoadingMask passes 0 and lowers the indicator. BattleError wraps its teardown in
    /// this pair.
    /// </summary>
    private void SetBattleLoadingMask()
    {
        LoadBase.isLoading(true, LoadingKey);
        BackGroundFrame.ScreenAlpha(0.2f, 1f);
    }

    private void ClearBattleLoadingMask()
    {
        LoadBase.isLoading(false, LoadingKey);
        BackGroundFrame.ScreenAlpha(0.2f, 0f);
    }

    #endregion Loading

    /// <summary>
    /// Destruction runs the shared cleanup with isDestroy true, which stops before removing the
    /// object again or changing state.
    /// </summary>
    public void OnDestroy()
    {
        Dispose(true);
    }

    /// <summary>
    /// Tutorials ignore pause. On resume, a finished battle is left alone and an offline battle
    /// ends with the suspend error. On pause during BattleMain, a battle at or below
    /// PHOTON_DISCONNECT_REMAINING_TIME disconnects. Otherwise the host calls
    /// ChangeHostToFastUser(true), and non-hosts do nothing.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (IsTutorialBattle)
        {
            return;
        }

        if (!pauseStatus)
        {
            if (MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.BattleFinsh))
            {
                return;
            }

            if (!PhotonController.IsOnline)
            {
                OnBattleErrorBySuspend();
            }

            return;
        }

        if (!BattleProcessController.IsBattleMain)
        {
            return;
        }

        if (TimeController.Instance.RemainingTime <= BattleDefine.PHOTON_DISCONNECT_REMAINING_TIME)
        {
            PhotonController.Instance.DisconnectServer();
            return;
        }

        if (!PhotonController.IsHost)
        {
            return;
        }

        PhotonController.Instance.ChangeHostToFastUser(true);
    }

    //-------------------------------------------------------
    /// <summary>
    /// バトルシーンをロビーシーンから呼ぶ場合の処理
    /// </summary>
    public void Initialize()
    {
        // An existing BattleProcessController means a battle was already set up, so a second call
        // only logs. Mode flags must be set before this call. Components are attached before the
        // steps that use them are registered, and only then does the chain start at Initialize.
        if (BattleProcessController.HasInstance())
        {
            Debug.LogError("Already initialized");
            return;
        }

        ScreenMaskController.setActive(true,ScreenMaskKey);

        if (LocationEntityBase<Lobby>.getInstance() != null)
        {
            LocationEntityBase<Lobby>.getInstance().IsAssetBundleCheckingOrNearTimeChecked = false;
        }

        AttachNecessaryComponent();
        RegisterProcess();

        BattleProcessController.Instance.SetProcess(BattleProcessStep.Initialize);
    }

    /// <summary>
    /// Shared cleanup: lowers the mask and quest loading indicators, disconnects, disposes weapons,
    /// clears particles and re-enables the lobby's asset-bundle check. On destroy, or with no
    /// instance, it stops there. Otherwise it removes this object and returns to the lobby if
    /// matching had finished or this is a friend match.
    /// </summary>
    public void Dispose(bool isDestroy)
    {
        ScreenMaskController.setActive(false,ScreenMaskKey);

        LoadBase.isLoading(false, LLState_Quest.loadingkey);
        LoadBase.isLoadingTips(false, LLState_Quest.loadingkey, TipsData.typeCode.all);

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (WeaponManager.HasInstance())
        {
            WeaponManager.Instance.Dispose();
        }

        if (ParticleManager.HasInstance())
        {
            ParticleManager.CleanAll();
        }

        if (LocationEntityBase<Lobby>.getInstance() != null)
        {
            LocationEntityBase<Lobby>.getInstance().IsAssetBundleCheckingOrNearTimeChecked = true;
        }

        if (isDestroy || !HasInstance())
        {
            return;
        }

        gameObject.RemoveSelfImmediate();

        if (MemberDatabase.CheckProgressClear(BattleMemberDatabase.MemberProgress.MatchingFinish)
            || IsFriendMatch)
        {
            BackGroundFrame.next_state = new LLState_Lobby(null, null);
        }
    }

    /// <summary>
    /// Parameterless overload registered as the Dispose step's handler.
    /// </summary>
    public void Dispose()
    {
        Dispose(false);
    }

    /// <summary>
    /// Forwards a preparation group name to whichever of the particle and audio managers exist.
    /// </summary>
    public void AddPreparationGroup(string name)
    {
        if (ParticleManager.HasInstance())
        {
            ParticleManager.Instance.AddPreparationGroup(name);
        }

        if (AudioManager3D.HasInstance())
        {
            AudioManager3D.Instance.AddPreparationGroup(name);
        }
    }

    /// <summary>
    /// Ends the battle from outside BattleMainUpdate. BattleStart sets FinishReason before calling
    /// it.
    /// </summary>
    public void BattleSettled()
    {
        BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattleFinish);
    }

    public void BattleStaging()
    {
        BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.BattleStaging);
    }

    #region Error Process

    /// <summary>
    /// Error handlers share a pattern. They ignore repeats while _IsError is set, mark the battle
    /// offline and in error, disconnect, park the chain in Wait, and show a one-button dialog whose
    /// button goes to DisconnectedPhoton and from there to BattleError. The message is split on
    /// commas and element 2 is the button text, so each message needs at least three parts.
    /// </summary>
    public void OnBattleErrorByDisconnection(DisconnectCause cause)
    {
        // The disconnect log is set up before the repeat guard, so the cause is recorded even when
        // an error is already being handled.
        LoadJsons_PhotonDisconnectLog loaderJsons = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.ReAddingComponent<LoadJsons_PhotonDisconnectLog>();
        loaderJsons.Cause = cause;
        if(_IsError)
        {
            return;
        }
        _IsError = true;
        IsOnlineBattle = false;

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (BattleProcessController.HasInstance())
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        }

        string[] errorMessage = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "PhotonController.DisconnectError").Split(',');

        // "戻る"ボタンは無し
        var buttond = new Dictionary<DialogController.selector, DialogController.Customize>();
        buttond[DialogController.selector.right] = new DialogController.Customize()
        {
            text = errorMessage[2],
            action = () =>
            {
                DialogController.setActive((false));
                BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
            },
        };
        ScreenMaskController.setActive(false,ScreenMaskKey);
        DialogController.setActive(errorMessage, buttond, DialogRequestManager.Request.RequestType.message);
    }

    /// <summary>
    /// Starts like the disconnection handler, but takes the cause as a raw value and recovers
    /// through RetryDialog at the given step instead of a message dialog.
    /// </summary>
    public void OnBattleErrorByRetry(int disconnectCause, RetryDialog.RetryStep step)
    {
        LoadJsons_PhotonDisconnectLog loaderJsons = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.ReAddingComponent<LoadJsons_PhotonDisconnectLog>();
        loaderJsons.CauseValue = disconnectCause;
        if (_IsError)
        {
            return;
        }

        _IsError = true;
        IsOnlineBattle = false;

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (BattleProcessController.HasInstance())
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        }

        ScreenMaskController.setActive(false,ScreenMaskKey);
        RetryDialog.Instance.Initialize(step);
    }

    /// <summary>
    /// Only this handler clears _ErrorReturnTitle, so BattleError sends a timeout back to the
    /// lobby. Its message is looked up under MatchingRoomLocation, which must exist.
    /// </summary>
    public void OnBattleErrorByTimeout(string message)
    {
        if (_IsError)
        {
            return;
        }

        _IsError = true;
        IsOnlineBattle = false;
        _ErrorReturnTitle = false;

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (BattleProcessController.HasInstance())
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        }

        string[] errorMessage = Messages.get(LocationEntityBase<MatchingRoomLocation>.getInstance().transform,message).Split(',');

        // "戻る"ボタンは無し
        var buttond = new Dictionary<DialogController.selector, DialogController.Customize>();
        buttond[DialogController.selector.right] = new DialogController.Customize()
        {
            text = errorMessage[2],
            action = () =>
            {
                DialogController.setActive((false));
                BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
            },
        };
        ScreenMaskController.setActive(false, ScreenMaskKey);
        DialogController.setActive(errorMessage, buttond, DialogRequestManager.Request.RequestType.message);
    }

    /// <summary>
    /// This handler, like the network-delay and suspend ones, does not lower the screen mask before
    /// showing its dialog.
    /// </summary>
    public void OnBattleErrorByHostDisconnection()
    {
        if (_IsError)
        {
            return;
        }

        _IsError = true;
        IsOnlineBattle = false;

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (BattleProcessController.HasInstance())
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        }

        string[] errorMessage = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "PhotonController.DisconnectedRoom").Split(',');

        // "戻る"ボタンは無し
        var buttond = new Dictionary<DialogController.selector, DialogController.Customize>();
        buttond[DialogController.selector.right] = new DialogController.Customize()
        {
            text = errorMessage[2],
            action = () =>
            {
                DialogController.setActive((false));
                BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
            },
        };
        DialogController.setActive(errorMessage, buttond, DialogRequestManager.Request.RequestType.message);
    }

    public void OnBattleErrorByNetworkDelay()
    {
        if (_IsError)
        {
            return;
        }

        _IsError = true;
        IsOnlineBattle = false;

        if (PhotonController.IsOnline)
        {
            PhotonController.Instance.DisconnectServer();
        }

        if (BattleProcessController.HasInstance())
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        }

        // Messages come from MatchingRoomLocation when it exists, and otherwise from
        // QuestMainMenu.
        string[] errorMessage = null;
        //戻り先ロケーション限定を撤廃
        if (LocationEntityBase<MatchingRoomLocation>.getInstance() != null)
        {
            errorMessage = Messages.get(LocationEntityBase<MatchingRoomLocation>.getInstance().transform, "PhotonController.NetworkDelay").Split(',');
        }
        else
        {
            errorMessage = Messages.get(LocationEntityBase<QuestMainMenu>.getInstance().transform, "PhotonController.NetworkDelay").Split(',');
        }

        // "戻る"ボタンは無し
        var buttond = new Dictionary<DialogController.selector, DialogController.Customize>();
        buttond[DialogController.selector.right] = new DialogController.Customize()
        {
            text = errorMessage[2],
            action = () =>
            {
                DialogController.setActive((false));
                BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
            },
        };
        DialogController.setActive(errorMessage, buttond, DialogRequestManager.Request.RequestType.message);
    }

    /// <summary>
    /// OnApplicationPause calls this when an offline battle resumes. It logs a fixed cause value
    /// and, unlike the other handlers, neither disconnects nor changes IsOnlineBattle.
    /// </summary>
    public void OnBattleErrorBySuspend()
    {
        LoadJsons_PhotonDisconnectLog loaderJsons = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.ReAddingComponent<LoadJsons_PhotonDisconnectLog>();
        loaderJsons.CauseValue = 10000;
        if (_IsError)
        {
            return;
        }

        _IsError = true;

        if (BattleProcessController.HasInstance())
        {
            BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.Wait);
        }

        string[] errorMessage = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "PhotonController.Suspend").Split(',');

        // "戻る"ボタンは無し
        var buttond = new Dictionary<DialogController.selector, DialogController.Customize>();
        buttond[DialogController.selector.right] = new DialogController.Customize()
        {
            text = errorMessage[2],
            action = () =>
            {
                DialogController.setActive((false));
                BattleProcessController.Instance.SetProcessNotSync(BattleProcessStep.DisconnectedPhoton);
            },
        };
        DialogController.setActive(errorMessage, buttond, DialogRequestManager.Request.RequestType.message);
    }

    //! ｽｸﾘｰﾝﾏｽｸ関数.
    public void ClearScreenMask()
    {
        // Lowers the mask that Initialize raised, for callers outside this class.
        ScreenMaskController.setActive(false, ScreenMaskKey);
    }


    #endregion
}
