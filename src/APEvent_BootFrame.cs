/*
 * Handles the boot screen's UI events and turns taps into state changes on the background frame by
 * setting BackGroundFrame.next_state or additive_state. Most handlers act only when IsActive
 * reports the boot location ready and neither OnBoot logo object exists. Touch-to-start runs a
 * static coroutine on the background frame. That coroutine waits for the monster manager to finish
 * loading, then queues a login check whose tutorial callback picks the name change, the skip
 * prompt, the battle tutorial or the plain login action. Download-all keeps its waiting state in a
 * field so the finish handler can remove it. Debug handlers toggle settings and echo them into a
 * child label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

internal class APEvent_BootFrame : AttachPrefabEvent_Base
{
    /// <summary>
    /// Set when the download-all confirmation is accepted, and read by
    /// Event_Select_DonwnloadAll_Finish so that the exact state pushed earlier is the one removed;
    /// null before that.
    /// </summary>
    private LLState_AssetBundleWaiting state_AssetBundleWaiting;

    private void Start()
    {
        // AutoRotation with both portrait flags off lets the device turn only between the two
        // landscape orientations.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }

    protected override bool IsActive()
    {
        // Gate shared by the handlers: taps before the BootFrame location is ready are ignored.
        return LocationEntityBase<BootFrame>.getInstance().IsLocationReady;
    }

    private void SetLabel_Copyright()
    {
        UILabel componentInChildren = base.gameObject.GetComponentInChildren<UILabel>();
        componentInChildren.text = LoaderSetting.instance.COPYRIGHT_STRING;
    }

    private void SetLabel_Version()
    {
        UILabel componentInChildren = base.gameObject.GetComponentInChildren<UILabel>();
        componentInChildren.text = string.Format("Version {0}", LoaderSetting.instance.bundleVersion);
    }

    private void SetLabel_UserId()
    {
        SaveGame saveInstance = LocationDefault<BackGroundFrame>.getSaveInstance();
        Savedata_OtherSettings savedata_OtherSettings = saveInstance.Read<Savedata_OtherSettings>();
        // The label keeps its current text when there is no settings record or the UserID is
        // empty.
        if (savedata_OtherSettings != null && savedata_OtherSettings.UserID != string.Empty)
        {
            UILabel componentInChildren = base.gameObject.GetComponentInChildren<UILabel>();
            componentInChildren.text = string.Format("ID:{0}", savedata_OtherSettings.UserID);
        }
    }

    private void SetTransferButton()
    {
    }

    private void SetAndAppConnectButton(VALVORIASendMessageTelegram args)
    {
        bool flag;
        // Hides the object only when the trimmed parameter parses as false, for example " False ".
        // A null, unparsable or true parameter leaves it shown.
        if (args.Parameter != null && bool.TryParse(args.Parameter.Trim(), out flag) && !flag)
        {
            base.gameObject.SetActive(false);
        }
    }

    private void Event_The_Touch_Screen()
    {
        if (!IsActive())
        {
            return;
        }

        // A tap is ignored while either logo object is still alive.
        if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null)
        {
            return;
        }
        BootFrame.IsTouchScreen = true;
        SystemBase<AudioManager2>.Instance.ReqSE("SYS_ENTER", "UI_Preload");
        Event_The_Touch_Screen_Static();
        // Removing this component after the first accepted tap keeps the start sequence from being
        // queued a second time.
        UnityEngine.Object.Destroy(this);
    }

    public static void Event_The_Touch_Screen_Static()
    {
        // The coroutine is hosted by the background frame instance, so it keeps running after
        // Destroy(this) above.
        LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(TouchScreenCoroutine());
    }


    private static IEnumerator TouchScreenCoroutine()
    {
        // The loading indicator is shown only if a monster manager exists, and it polls
        // isEnd_Loaded once per frame. The same sender string pairs the on and off calls.
        if (null != LocationEntityBase<MonsterManager>.getInstance())
        {
            string sender = "TouchScreenCoroutine";
            LoadBase.isLoading(true, sender);
            while (!LocationEntityBase<MonsterManager>.getInstance().isEnd_Loaded)
            {
                yield return true;
            }
            LoadBase.isLoading(false, sender);
        }

        var login = new LLState_LoginCheck(LLState_LoginCheck.ProcessMode.None);
        // The first matching account flag decides the tutorial path: name change, then skip
        // prompt, then battle tutorial. If none is set (the home steps), the login goes on into the
        // lobby as any other.
        login.step_tutorial = delegate
        {
            if (Account.IsNameModify)
            {
                // This nested login check goes straight to the skip prompt as its tutorial step
                // and is handed to the name change state, so the prompt follows name entry.
                var name = new LLState_LoginCheck(LLState_LoginCheck.ProcessMode.None);
                name.step_tutorial = delegate { TutorialStep_NameModify(); };
                BackGroundFrame.additive_state = new LLState_NameModify(name);
            }
            else if (Account.IsTutorialSkip)
            {
                TutorialStep_NameModify();
            }
            else if (Account.IsEndBattleTutorial_1 || Account.IsEndBattleTutorial_2)
            {
                Action eta = delegate
                {
                    SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle = true;
                    // Example: flags (1 false, 2 true) give quest 100, while (true, false) or
                    // (true, true) keep 99.
                    int questid = 99;
                    if (false == Account.IsEndBattleTutorial_1 && Account.IsEndBattleTutorial_2)
                    {
                        questid = 100;
                    }
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.TutorialQuestID = questid;
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
                    SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
                };
                Action apply = delegate
                {
                    // The battle setup in eta is passed to an asset-bundle waiting state that is
                    // pushed on top of the current one. apply itself runs through
                    // execute_locationAction.
                    BackGroundFrame.additive_state = new LLState_AssetBundleWaiting(eta, null, true, true);
                };
                LLState_LoginCheck.execute_locationAction(apply);
            }
            else
            {
                login.execute_action();
            }
        };
        // step_tutorial runs only when the login check calls it. The coroutine ends right after
        // queuing the state.
        BackGroundFrame.next_state = login;
        yield break;
    }

    public static void TutorialStep_NameModify()
    {
        Action eta = delegate
        {
            // PlayProlog is recorded before the battle manager is built. Unlike the touch path,
            // the quest is fixed at 99 here.
            Account.AddTutorialStep(Account.TutorialStep.PlayProlog);
            SingletonByMonoBehaviour<BattleSystemManager>.CreateInstance(true);
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsTutorialBattle = true;
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.TutorialQuestID = 99;
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.IsOnlineBattle = false;
            SingletonByMonoBehaviour<BattleSystemManager>.Instance.Initialize();
        };
        Action apply = delegate
        {
            BackGroundFrame.additive_state = new LLState_AssetBundleWaiting(eta, null, true, true);
        };
        var dialogInfo = new Dictionary<DialogController.selector, DialogController.Customize>();

        DialogController.Customize messages2 = new DialogController.Customize();
        messages2.text = "はい";
        messages2.action = delegate
        {
            // Both buttons record TutorialSkip first, so the prompt step is saved whichever one is
            // chosen.
            Account.AddTutorialStep(Account.TutorialStep.TutorialSkip);
            DialogController.setActive(false);
            LLState_LoginCheck.execute_locationAction(apply);
        };
        // Selector 0 starts the tutorial battle through the same waiting-state path as apply
        // above.
        dialogInfo.Add((DialogController.selector)0, messages2);

        messages2 = new DialogController.Customize();
        messages2.text = "いいえ";
        messages2.action = delegate
        {
            Account.AddTutorialStep(Account.TutorialStep.TutorialSkip);
            DialogController.setActive(false);
            // Selector 1 skips the tutorial. It sets up the end-tutorial loader with Init_Game 1
            // and SkipFlag, marks the tutorial finished, then queues a fresh login check that sees
            // the updated account flags.
            LoadJsons_EndTutorial end_tutorial = LocationEntityBase<BackGroundFrame>.getInstance().gameObject.ReAddingComponent<LoadJsons_EndTutorial>();
            end_tutorial.Init_Game = 1;
            end_tutorial.SkipFlag = true;
            Account.FinishTutorial(true);
            Account.AddTutorialStep(Account.TutorialStep.FinishTutorial);
            BackGroundFrame.additive_state = new LLState_LoginCheck(LLState_LoginCheck.ProcessMode.None);
            // AndAPP
            SingletonByMonoBehaviour<AndAppManager>.Instance.SendTrackerEvent(AndAppManager.TrackId.EndTutorial, null);
        };
        dialogInfo.Add((DialogController.selector)1, messages2);

        // The first string is the dialog title and the second is the question. The two buttons
        // come from dialogInfo.
        DialogController.setActive(new string[] { "確認", "チュートリアルを開始しますか？" }, dialogInfo, DialogRequestManager.Request.RequestType.message);
    }

    private void Event_Select_LogView()
    {
        if (!IsActive())
        {
            return;
        }
        if (SystemBase<LogExceptionView>.Instance != null)
        {
            // The log view toggles only if its instance exists.
            SystemBase<LogExceptionView>.Instance.isActive = !SystemBase<LogExceptionView>.Instance.isActive;
        }
    }

    private void Event_The_Touch_AccountTransfer()
    {
        if (!IsActive())
        {
            return;
        }
        if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null)
        {
            return;
        }
        // The takeover state is added on top of the current state and does not replace it.
        BackGroundFrame.additive_state = new LLState_Takeover();
        SystemBase<AudioManager2>.Instance.ReqSE(AudioClipsetting.CallSE.se_Window.ToString(), Singleton<AudioManager_DefineSetting>.GetInstance().assetBundleCmn);
    }

    private void Event_The_Touch_AndAppConnect()
    {
        if (!IsActive())
        {
            return;
        }
        if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null)
        {
            return;
        }
        BackGroundFrame.additive_state = new LLState_AndAppConnect();
        SystemBase<AudioManager2>.Instance.ReqSE(AudioClipsetting.CallSE.se_Window.ToString(), Singleton<AudioManager_DefineSetting>.GetInstance().assetBundleCmn);
    }

    private void Event_Select_DonwnloadAll()
    {
        if (!IsActive())
        {
            return;
        }
        if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null)
        {
            return;
        }
        // The localized message is split on commas into the dialog strings. The first delegate is
        // the confirm action and the second is the cancel action.
        DialogController.setActive(Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_BootFrame.Event_Select_DonwnloadAll").Split(','),
            delegate
            {
                // The hidden list is cleared before the download. When the download finishes,
                // LoadBase.Reset runs first, then the finish dialog is shown, and only then is
                // this handler added back to the list.
                LoadBase.isLoadingObjectHiddenList.Clear();
                Action eta = delegate
                {
                    Debug.Log("finish Event_Select_DonwnloadAll");
                    LoadBase.Reset();
                    Event_Select_DonwnloadAll_Finish();
                    LoadBase.isLoadingObjectHiddenList.Add(this);
                };
                // Stored in the field so the finish handler can remove this same state.
                this.state_AssetBundleWaiting = new LLState_AssetBundleWaiting(eta, null, true, true);
                BackGroundFrame.additive_state = state_AssetBundleWaiting;
                DialogController.setActive(false);
            },
            delegate
            {
                DialogController.setActive(false);
            }
        );
    }

    private void Event_Select_DonwnloadAll_Finish()
    {
        // The waiting state is removed before the completion dialog is shown.
        LocationEntityBase<BackGroundFrame>.RemoveLocation(state_AssetBundleWaiting);
        DialogController.setActive(Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_BootFrame.Event_Select_DonwnloadAll_Finish").Split(','),
            delegate
            {
                DialogController.setActive(false);
            }
        );
    }

    private void Event_Load_AssetBundle(VALVORIASendMessageTelegram args)
    {
    }

    private void Event_Load_Title(VALVORIASendMessageTelegram args)
    {
        // The boot location keeps the title's Animator, taken from the message sender's
        // GameObject.
        LocationEntityBase<BootFrame>.getInstance()._TitleAnimator = args.gameObject.GetComponent<Animator>();
    }

    private void Event_Select_Webview_Input()
    {
        UIInput componentInChildren = base.gameObject.GetComponentInChildren<UIInput>();
        // The trimmed input text becomes the banner SubCategory.
        Event_Select_Webview(componentInChildren.value.Trim());
    }

    public static void Event_Select_Webview(string target)
    {
        BannerList bannerData = new BannerList
        {
            SubCategory = target
        };
        // A new banner state opens only when none is already added, so repeated calls do not stack
        // pages.
        var additive_state_10 = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_WebPageBanner>();
        if (additive_state_10 == null)
            BackGroundFrame.additive_state = new LLState_WebPageBanner(bannerData, false);
    }

    private void Event_GameExit()
    {
        // Exiting replaces the current state with a new boot frame state built with true.
        BackGroundFrame.next_state = new LLState_BootFrame(true);
    }

    private void Attach_Event_Select_Debugmode_Swtich()
    {
        base.gameObject.GetComponentInChildren<UILabel>().text = string.Format("Debug: {0}", ElbeDor.Wrapper.Debug.Debug.isLogView);
    }

    private void Event_Select_Debugmode_Swtich()
    {
        // The level works as an on/off switch. Any positive value resets it to 0 and turns logging
        // off, while 0 or less sets it to 999 and turns logging on.
        if (0 < LoaderSetting.instance.Debug_LoadPrefab_Level)
        {
            LoaderSetting.instance.Debug_LoadPrefab_Level = 0;
            Debug.isLogView = false;
        }
        else
        {
            LoaderSetting.instance.Debug_LoadPrefab_Level = 999;//最大数固定
            Debug.isLogView = true;
        }

        Attach_Event_Select_LogHidden();
        Attach_Event_Select_Debugmode_Swtich();
    }

    private void Attach_Event_Select_LogHidden()
    {
        base.gameObject.GetComponentInChildren<UILabel>().text = string.Format("Log: {0}", ElbeDor.Wrapper.Debug.Debug.isLogView);
    }

    private void Event_Select_LogHidden()
    {
        ElbeDor.Wrapper.Debug.Debug.isLogView = !ElbeDor.Wrapper.Debug.Debug.isLogView;
        base.gameObject.GetComponentInChildren<UILabel>().text = string.Format("Log: {0}", ElbeDor.Wrapper.Debug.Debug.isLogView);
    }

    private void Event_Select_ClearCacheing()
    {
        if (!IsActive()) return;//チェックしないと開いたままにしておくと2回分キャッシュが削除される

        // Until the boot asset-bundle data has loaded, this only shows a wait dialog and clears
        // nothing.
        if (AssetBundleDLFromXML.IsOnBootIsLoaded == false)
        {////最新データをダウンロードできていない
            DialogController.setActive("info,しばらくお待ちください,OK".Split(','),
            delegate
            {
                DialogController.setActive(false);
            }
            );
        }
        else
        {
            if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null)
            {
                return;
            }
            DialogController.setActive(Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_BootFrame.Event_Select_ClearCacheing").Split(','),
                delegate
                {
                    // The cache is cleaned in the callback passed to the dialog close, not at the
                    // moment the confirm button is pressed.
                    DialogController.setActive(false, delegate
                    {
                        UtilityAssetBundleLoading.CleanCache();
                    });
                },
                delegate
                {
                    DialogController.setActive(false);
                }
            );
        }
    }

    private void Event_Select_ShadermaximumLOD()
    {
        Event_Select_ShadermaximumLOD(base.gameObject);
    }

    public static void Event_Select_ShadermaximumLOD(GameObject target)
    {
        // The value toggles between 450 and 9999. Example: at 450 it becomes 9999, and any other
        // value, such as 200, becomes 450.
        bool flag = 450 == Shader.globalMaximumLOD;
        Shader.globalMaximumLOD = flag ? 9999 : 450;
        target.GetComponentInChildren<UILabel>().text = string.Format("sLOD: {0}", Shader.globalMaximumLOD);
    }

    private IEnumerator threadDebugEnumerator()
    {
        yield return true;
        yield return true;
        yield return true;
    }

    private IEnumerator checkThread(string mode, ThreadAction.ThreadResult thread_result)
    {
        Debug.Log(" 2. thread.start : {0}", mode);

        // The loop keeps going while the thread result is not loaded, yielding one frame per pass.
        var loopthread = new TryLoop().setMethod(() => !thread_result.isLoaded);

        while (loopthread.Next())
        {
            yield return true;
        }

        Debug.Log("  3. thread.finish : {0}, {1}", mode, LoaderSetting.instance.USE_THREAD_ACTION);
        yield break;
    }

    // 問い合わせ窓口
    private void Event_Jump_Page()
    {
        if (!IsActive()) return;
        if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null) return;

        // ユーザー情報
        var saveInstance = LocationDefault<BackGroundFrame>.getSaveInstance();
        var otherSetting = saveInstance.Read<Savedata_OtherSettings>();

        // Without a settings record, this logs and opens nothing.
        if (otherSetting == null)
        {
            Debug.LogError("ユーザー情報がありません");
            return;
        }

        // Url作成
        var url = new StringBuilder();
        // The base address comes from the message entry for "Inquiry" through the Android getter.
        // The user ID, nickname, app version, device model and OS text are then appended as query
        // values.
        url.Append(GetUrl_Android("Inquiry"));
        url.AppendFormat("/?userid={0}&nickname={1}&app_version={2}&device={3}&os_version={4}", otherSetting.UserID, otherSetting.NickName, Application.version, SystemInfo.deviceModel, SystemInfo.operatingSystem);
        var uri = new Uri(url.ToString());
        Debug.Log(uri.AbsoluteUri);

        // Url Open
        Application.OpenURL(uri.AbsoluteUri);
    }

    // ゲームホームページ
    private void Event_Jump_HomePage()
    {
        if (!IsActive()) return;
        if (OnBoot.instance.CompanyLogo != null || OnBoot.instance.logoinstance != null) return;

        // Url作成
        var url = new StringBuilder();
        url.Append(GetUrl_Android("HomePage"));

        // Building a Uri normalizes the text before it is logged and opened.
        var uri = new Uri(url.ToString());
        Debug.Log(uri.AbsoluteUri);

        // Url Open
        Application.OpenURL(uri.AbsoluteUri);
    }

    private string GetUrl_iPhone(string keyword)
    {
        // Each GetUrl method puts the keyword into the message key and returns the text stored for
        // the background frame. The four methods differ only in the key suffix.
        return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_Lobby_Other{0}.GetUrl_iPhone".Replacement(keyword));
    }

    private string GetUrl_Android(string keyword)
    {
        return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_Lobby_Other{0}.GetUrl_Android".Replacement(keyword));
    }

    private string GetUrl_AndApp(string keyword)
    {
        return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_Lobby_Other{0}.GetUrl_AndApp".Replacement(keyword));
    }

    private string GetUrl_Common(string keyword)
    {
        return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_Lobby_Other{0}.GetUrl_Common".Replacement(keyword));
    }

    private void InitGrowthPushStart()
    {
        // Unity's object check is false when the instance is null or destroyed. SendMessage calls
        // the named method on the OnBoot object.
        if (OnBoot.instance)
        {
            OnBoot.instance.SendMessage("GrowthPushStart");
        }
    }

    private void Event_Select_TitleDebugMenu()
    {
        // The debug menu opens only when the debug prefab level is above 0. The loading indicator
        // stays on until the location load callback runs.
        if (0 < LoaderSetting.instance.Debug_LoadPrefab_Level)
        {
            LoadBase.isLoading(true, this);
            LocationEntityBase<TitleDebugMenu>.LoadLocation(delegate
            {
                LoadBase.isLoading(false, this);
            });
        }
    }
}
