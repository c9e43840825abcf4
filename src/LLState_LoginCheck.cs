/*
 * Runs the login check. It shows a loading indicator, and when callback fires it sends the flow by
 * login status, tutorial flags and ProcessMode. A logged-in path ends in execute_action, which
 * starts as GoNextState, either directly or through an LLState_AssetBundleWaiting additive state.
 * GoNextState loads boot assets and the profile and monster locations, copies server battle
 * results into the local battle log, then picks the next state. Without a login the flow goes to
 * the maintenance check, to LLState_LoginError or to account creation.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using AndAppSDK;

public class LLState_LoginCheck : LLState_Base<LoginCheck>{
	/// <summary>
	/// When true, Execute shows no loading indicator or tips, and a logged-in callback runs
	/// execute_action before any ProcessMode branch is checked.
	/// </summary>
	public bool useRelogin = false;
    public enum ProcessMode{
        None,
        AssetBundleWaiting,
        need_login,
        TutorialAssetBundleWaiting,
    }

    public LLState_LoginCheck.ProcessMode mProcessMode;

    /// <summary>
    /// Used instead of execute_action when logged in during the tutorial. Assign it before Execute,
    /// because the handler that hides the indicator is only appended when it is already non-null.
    /// </summary>
    public System.Action step_tutorial;

    public System.Action execute_action;

    public LLState_LoginCheck(ProcessMode mode = ProcessMode.None){
        execute_action = GoNextState;
        mProcessMode = mode;
    }
    public LLState_LoginCheck(bool relogin){
        execute_action = GoNextState;
        useRelogin = relogin;
    }

    public static string tipskey = "LLState_LoginCheck.tipskey";

    public override void Execute(){
	    Debug.Log("LLState_LoginCheck.Execute");

        // Key under which the loading indicator is shown here and hidden again by the branches
        // below.
        var loginhundle = "bootframe.loginhundle";
        

		if (!useRelogin){
	    	Debug.Log("LLState_LoginCheck.Execute  ...!useRelogin");
			LoadBase.isLoading(true, loginhundle);
			// Hiding is appended after GoNextState, so it runs as soon as GoNextState returns.
			execute_action += () => {
				Debug.Log("LLState_LoginCheck.Execute  ...execute_action");
				LoadBase.isLoading(false, loginhundle);
			};
            if (step_tutorial != null){
                step_tutorial += () => {
                    LoadBase.isLoading(false, loginhundle);
                };
            }
        }

        if (!useRelogin && !Account.IsTutorial)
            LoadBase.isLoadingTips(true, tipskey, TipsData.typeCode.login);
        // The branches are tested in order, so a tutorial step wins over relogin, and relogin wins
        // over every ProcessMode.
        callback += () => {
			if (Account.isLogin) {
				if (Account.IsTutorial && step_tutorial != null){
                    step_tutorial();
                }
                else if (useRelogin){
					execute_action();
				}
				else if (mProcessMode == ProcessMode.need_login){
					Debug.LogError("{0}!!!!!!!!!!!!!!!!".Replacement(mProcessMode));
                    if (PrefabCollection.getInstance()){
                        PrefabCollection.getInstance().Clear(true);
                    }
                    AssetBundleDLFromXML.GCCollect(2);
					// The waiting state gets an action that only hides the loading handle, so
					// execute_action is not run from this branch.
					BackGroundFrame.additive_state = new LLState_AssetBundleWaiting(() => {LoadBase.isLoading(false, loginhundle);});
				}
                else if (mProcessMode == ProcessMode.TutorialAssetBundleWaiting){
					Debug.LogError("{0}!!!!!!!!!!!!!!!!".Replacement(mProcessMode));
                    // The reset is appended to execute_action, so the flag stays set until the
                    // waiting state runs that action.
                    AssetBundleDLFromXML.IsAutoBootframeJump = true;
                    execute_action += () => {AssetBundleDLFromXML.IsAutoBootframeJump = false;};
					BackGroundFrame.additive_state = new LLState_AssetBundleWaiting(execute_action);
                }
				else if (mProcessMode == ProcessMode.AssetBundleWaiting){
					Debug.LogError("{0}!!!!!!!!!!!!!!!!".Replacement(mProcessMode));
					BackGroundFrame.additive_state = new LLState_AssetBundleWaiting(execute_action);
				}
                else if (Account.GetTutorialClear) {
						Debug.LogError("{0}!!!!!!!!!!!!!!!!".Replacement(mProcessMode));
                        Debug.Log(" ********************** Account.GetTutorialClear : {0} **********************", Account.GetTutorialClear);
						Account.GetTutorialClear = false;
						BackGroundFrame.additive_state = new LLState_AssetBundleWaiting(execute_action);
                }
                else{
					execute_action();
				}
            } else if(ILoadJsonUserNlib<JsonData_LoginCheckparams, LoginCheckparams>.GetInstance() != null && ILoadJsonUserNlib<JsonData_LoginCheckparams, LoginCheckparams>.GetInstance().RecoverActions.Contains(LoadRecoverActions.ActionType.toMaintenance)){
	    	    Debug.Log("from LLState_LoginCheck.Execute  ... else toMaintenance");
			    LoadBase.isLoading(false, loginhundle);
            } else {
	    	    Debug.Log("from LLState_LoginCheck.Execute  ... else");
			    // An existing account that did not log in goes to LLState_LoginError. With no
			    // account, the agreement controller gets the message split at commas, a 0.1 delay
			    // value and a callback that opens LLState_CreateAccount.
			    if (Account.isAccount) {
                    Debug.LogWarning("LLState_LoginCheck, !isLogin & isAccount ...jump to LLState_LoginError");
					BackGroundFrame.next_state = new LLState_LoginError();
					LoadBase.isLoading(false, loginhundle);
			    } else {
					LoadBase.isLoading(false, loginhundle);
					string[] param_array = Messages.@get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "LoadJsons_CreateAccount.getCreateAccountMessage").Split(',');
                    AgreementController.DelaySetActive(true, .1f, param_array, () => {
						BackGroundFrame.additive_state = new LLState_CreateAccount();
					});
				}
			}
		};
        base.Execute();
    }

    //--------------------------
    public static void execute_locationAction(System.Action cb){
        IAssetBundleDL<AssetBundleLoading>.Ready(() => {
            LLState_BootFrame.ExecLoadBootAssets(
                () => {Debug.Log("<color=#fff000>ExecLoadBootAssets @ OnEntry</color>");},
                () => {
                    Debug.Log("<color=#fff000>ExecLoadBootAssets @ OnPreCallback</color>");
                    ExecLoadBootLocation(cb);
                },
                () => {
                    Debug.Log("<color=#fff000>ExecLoadBootAssets @ OnCallback</color>");
                    AssetBundleDLFromXML.instance.OnBootIsLoaded = true;
                    Debug.Log("AssetBundleDLFromXML.instance.OnBootIsLoaded ...true");
                }
            );
        }, null);
    }

    //! 必要な JsonData を要求しておくぜ☆（＾～＾）
    public static void ExecLoadBootLocation(System.Action execute) {
        Debug.Log("... Load \n > MonsterManager \n > LoadJsons_OwnerProfile");
        LocationEntityBase<PlayerGuide>.ClearLocation();
        LocationEntityBase<PlayerGuide>.LoadLocation(()=>{});

        LocationEntityBase<OwnerProfileManager>.ClearLocation();
        LocationEntityBase<OwnerProfileManager>.LoadLocation(()=>{
            LocationEntityBase<MonsterManager>.ClearLocation();
            LocationEntityBase<MonsterManager>.LoadLocation(()=>{});

            LocationEntityBase<BannerManager>.ClearLocation();
            LocationEntityBase<BannerManager>.LoadLocation(()=>{});

            QueboxCollection.createQueboxAndAddQue("MonsterManager.Load", () => {return LocationEntityBase<MonsterManager>.getInstance().isProgressFinish && LocationEntityBase<OwnerProfileManager>.getInstance().isProgressFinish;}, execute);
        });
    }

    private static ILocationLoaderOnState next_state
    {
        get{
            return new LLState_LoginWorkFlow();
        }
    }

    /// <summary>
    /// Ignored while the agreement dialog is visible, otherwise it returns to LLState_BootFrame.
    /// </summary>
    public override void OnBackButton()
    {
        if(AgreementController.getInstance().gameObject.activeInHierarchy){
	    	Debug.Log("LLState_LoginCheck.OnBackButton. activeInHierarchy...");
            return;
        }
        BackGroundFrame.next_state = new LLState_BootFrame(true);
    }

    public static void StartGetReceivableBattleResultCoroutine(System.Action _cb = null){LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(GetReceivableBattleResultCoroutine(_cb));}
    /// <summary>
    /// Each request is polled once per frame. A nonzero data_status ends early but still calls _cb,
    /// so the login flow goes on without battle logs.
    /// </summary>
    public static IEnumerator GetReceivableBattleResultCoroutine(System.Action _cb = null){
        LoadJsons_GetReceivableBattleResult jsonRBR = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.ReAddingComponent<LoadJsons_GetReceivableBattleResult>();
        while (!jsonRBR.isLoaded())
            yield return 0;
        if(jsonRBR.data_status != 0){
            if (_cb != null)
                _cb();
            yield break;
        }
        
        // Only the first response entry supplies ids, and each battle is fetched in turn with a
        // fresh component.
        var first = jsonRBR.GetAll().First();
        var ids = first.Value.battleLogIds;
        SaveGameList<BattleLog, BattleLogSaveJsonData> saveLog = SaveGameList<BattleLog, BattleLogSaveJsonData>.read();
        Debug.Log(saveLog.list.Count);
        for (var i = 0; i < ids.Length; i++)
        {
            LoadJsons_GetBattleResult jsonGBR = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.ReAddingComponent<LoadJsons_GetBattleResult>();
            jsonGBR.RoomId = ids[i];
            while (!jsonGBR.isLoaded())
                yield return 0;
            var logTmp = jsonGBR.GetAll().First();
            var log = logTmp.Value;
            // Coop battles are skipped. result is 1 for the listed wins, 2 for the listed losses
            // (which include both draw codes and escape), and 0 for any other code.
            if(log.isCoop)
                continue;
            int result = 0;//0：未設定 1:勝 2:負
            if(log.result == (int)BattleResultData.Result.WIN_OR_LOSE_BOSS ||
                log.result == (int)BattleResultData.Result.WIN_CUZ_ENEMY_LOSE ||
                log.result == (int)BattleResultData.Result.WIN_OR_LOSE_BOSS_ESCAPE)//> こちらの勝利
                result = 1;
            else if(log.result == (int)BattleResultData.Result.LOSE_CUZ_NOBASE ||
                log.result == (int)BattleResultData.Result.DRAW_OPPOLOSE ||
                log.result == (int)BattleResultData.Result.DRAW_OPPOWIN ||
                log.result == (int)BattleResultData.Result.ESCAPE)//> こちらの敗北
                result = 2;
            int breakbasecnt = 0;//破壊したベース数
            int buildcnt = 3;
            // Three minus the remaining-base counter of the side not matching log.team. For a
            // Republic player with remainingBase_2 of 1, that gives 3 - 1 = 2. LOSE_CUZ_NOBASE
            // forces 0.
            if(log.team == (int)ChrDefine.UnitTeam.Republic)
                breakbasecnt = log.remainingBase_2;
            else
                breakbasecnt = log.remainingBase_1;
            breakbasecnt = buildcnt - breakbasecnt;
            if(log.result == (int)BattleResultData.Result.LOSE_CUZ_NOBASE)
                breakbasecnt = 0;
            var mon_saveLogs = saveLog.list;
            var saveLogTmp = new BattleLog();
            saveLogTmp.MemberList_R = log.telmerioRepublic.ToList();
            saveLogTmp.MemberList_E = log.telmerioEmpire.ToList();
            saveLogTmp.Result = result;
            saveLogTmp.BreakBaseCnt = breakbasecnt;
            saveLogTmp.GetLeaguePoint = log.leaguePointDiff;
            saveLogTmp.BattleDate = log.battleEndDate.ToJson();
            mon_saveLogs.Add(saveLogTmp);
            // Above 30 entries, one entry at index 0 is removed per battle. The list is stored
            // after every battle.
            if(saveLog.list.Count>30)
                saveLog.list.RemoveAt(0);
            SaveGameList<BattleLog, BattleLogSaveJsonData>.store(saveLog);
            Debug.LogWarning("! SaveBattleLog:in login check");
        }

        if (_cb != null)
            _cb();
    }

    /// <summary>
    /// Only empty UserID or NickName values are filled from the owner profile. Without saved
    /// settings nothing is written.
    /// </summary>
    public static void CheckLocalSaveData(){
        var saveGame = LocationDefault<BackGroundFrame>.getSaveInstance();
        var mSetting = saveGame.Read<Savedata_OtherSettings>();
        if(mSetting != null){
            if(mSetting.UserID.IsNullOrEmpty())
                mSetting.UserID = ParameterUserProfile.OwnerProfile.userUidD12;
            if(mSetting.NickName.IsNullOrEmpty())
                mSetting.NickName = ParameterUserProfile.OwnerProfile.nickname;
            saveGame.Store(mSetting);
        }
    }

    /// <summary>
    /// CheckLocalSaveData runs right after the battle-result coroutine starts, not after it ends.
    /// At the end, the VSequence is used only if it has an event.
    /// </summary>
    private static void GoNextState(){
        execute_locationAction(() => {
            StartGetReceivableBattleResultCoroutine(() => {
                LLState_VSequence vsequence = new LLState_VSequence(typeof(LLState_LoginCheck), next_state);
                // next_state builds a new LLState_LoginWorkFlow on each access, never an
                // LLState_Lobby, so the tips are cleared.
                if (typeof(LLState_Lobby) != next_state.GetType()){
                    LoadBase.isLoadingTipsClear();
                }
                if (vsequence.isEvent){
                    BackGroundFrame.next_state = vsequence;
                }
                else{
                    BackGroundFrame.next_state = next_state;
                }
            });
            CheckLocalSaveData();
        });
    }
}
