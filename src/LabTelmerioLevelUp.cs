/*
 * Drives a lab screen where the user picks a selected unit's target level and pays resource points
 * to raise it. A per-frame state machine in updateControll waits for the base class's prefab
 * references, resets the panels and hands list setup to the sibling LabTelmerioSelect, optionally
 * starting a player guide. TelmerioLevelUpSetup opens the level-up panel, and the plus/minus
 * buttons adjust LvUp between LvNow and LvMax while TelmerioLevelUpDisp refreshes cost and labels.
 * TelmerioLevelUpExec either shows a shortage dialog or runs the server request and effect
 * animation, then reopens the panel through TelmerioLevelUpSetup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LabTelmerioLevelUp : LabMenuRoot {
    public enum Step {
        WaitPrefabLoad,
        ListInit,
        TelmerioSelect,
        TelmerioLevelUp
    }

    /// <summary>
    /// Current phase of updateControll; SetLabEquipInit resets it to WaitPrefabLoad, and
    /// TelmerioLevelUpSetup and the back-button action move it between TelmerioLevelUp and
    /// TelmerioSelect.
    /// </summary>
    private Step step;
    /// <summary>
    /// Guards the one-time lookup of the plus/minus buttons and their press/release wiring, so
    /// repeated TelmerioLevelUpSetup calls do not add the same delegates again.
    /// </summary>
    private bool TelmerioLevelUpSetuped;
    private GameObject LevelUpPlus;
    private GameObject LevelUpMinus;
    private LabTelmerioSelect LabTelmerioSelectComp;
    /// <summary>
    /// Unit being levelled, copied from LabTelmerioSelectComp on each TelmerioLevelUpSetup; every
    /// cost and display method reads its trn.level and mst data.
    /// </summary>
    private MonsterJoin Telmerio;

    #region PlayerGuide
    /// <summary>
    /// Set on the first ListInit pass so the guide check runs once and the next pass advances to
    /// TelmerioSelect.
    /// </summary>
    private bool mCCPFlag;
    private string mCCPCode;
    private System.Action mCCPAction;
    #endregion

    /** 現在のレベル */
    private int LvNow;

    /** アップ後のレベル */
    private int LvUp;

    /** 強化可能な最大レベル */
    private int LvMax;

    /** LevelUpMinus*/
    private Coroutine PressLevelUpMinusCoroutine;

    /** LevelUpPlus */
    private Coroutine PressLevelUpPlusCoroutine;

    protected bool IsReadyPrefab
    {
        get
        {
            // Unity objects convert to false when unassigned or destroyed, so this is true only
            // once every listed panel and prefab reference exists.
            return TelmerioSelect && TelmerioCatalog && TelmerioDetail && TelmerioLevelUp && TelmerioLevelUpEffect && prefabListView && prefabTelmerioIcon && prefabTelmerioCatalogDetail;
        }
    }

    protected override void awakeControll()
    {
        step = Step.WaitPrefabLoad;
    }

    protected override void startControll()
    {
    }

    protected override void updateControll()
    {
        switch (step)
        {
        case Step.WaitPrefabLoad:
            if (IsReadyPrefab)
            {
                // The list component lives on the same GameObject; it is fetched only after the
                // prefabs are ready because ListInit uses it immediately.
                LabTelmerioSelectComp = gameObject.GetComponent<LabTelmerioSelect>();
                step = Step.ListInit;
            }
            break;
        case Step.ListInit:
            // These hide/reset calls and the list init run on both ListInit passes, since the step
            // only changes on the second pass.
            TelmerioDetail.SetActive(false);
            TelmerioCatalog.SetActive(false);
            TelmerioLevelUp.SetActive(false);
            TelmerioLevelUpEffect.SetActive(false);
            LoadBase.isLoading(false, "LabMenuLoading");
            LabTelmerioSelectComp.SetLabSelectTelmerioInit();  //リストの初期化
            #region PlayerGuide
            // On the first pass the guide is started if it is not yet cleared; ListInit runs again
            // next frame, and with mCCPFlag set it moves on to TelmerioSelect.
            if (!mCCPFlag)
            {
                mCCPCode = ".PGuide_Home_tutorial_02";
                mCCPFlag = true;
                if (!APEvent_PlayerGuide.isClear(mCCPCode))
                {
                    // The guide is started with an empty completion action.
                    mCCPAction = () => { };

                    IEnumerator coroutine = Coroutine_ChckPlayerGuide_WaitGuide();
                    if (PlayerGuide.CorutineRoot)
                    {
                        PlayerGuide.CorutineRoot.StartCoroutine(coroutine);
                    }
                }
            }
            else
            {
                step = Step.TelmerioSelect;
            }
            #endregion
            break;
        case Step.TelmerioSelect:
            // Clears the loading indicator if anything turned it back on while the selection list
            // is shown.
            if (LoadBase.isLoading())
            {
                LoadBase.isLoading(false, "LabMenuLoading");
            }
            break;
        case Step.TelmerioLevelUp:
            break;
        }
    }

    protected override void destroyControll()
    {
    }

    protected override void SetDetailView(DetailMode mode)
    {
    }

    /// <summary>レベルアップ画面の初期処理</summary>
    public void SetLabEquipInit()
    {
        // Restarting at WaitPrefabLoad makes the next frames re-run ListInit, though mCCPFlag
        // stays set so the guide is not checked again.
        step = Step.WaitPrefabLoad;
    }

    public void OnDragStart()
    {
        Debug.Log("OnDragStart()");
    }

    public void OnDragEnd()
    {
        Debug.Log("OnDragEnd()");
    }

    /// <summary>レベルアップ画面のセットアップ</summary>
    public void TelmerioLevelUpSetup()
    {
        // Setting this step makes updateControll idle while the level-up panel is open.
        step = Step.TelmerioLevelUp;

        Telmerio = LabTelmerioSelectComp.Telmerio;       //選択中のゾイド

        //戻るボタンの挙動設定
        APEvent_Lobby_ChildBase.SetBackButtonAction(() => {
            TelmerioLevelUp.SetActive(false);
            TelmerioLevelUpEffect.SetActive(false);
            step = Step.TelmerioSelect;
            LabTelmerioSelectComp.TelmerioSelectSetup();
        }, false);

        if (!TelmerioLevelUpSetuped)
        {
            TelmerioLevelUpSetuped = true;
            LevelUpPlus = TelmerioLevelUp.FindGameObject("level_up/up_base/btn_plus");
            LevelUpMinus = TelmerioLevelUp.FindGameObject("level_up/up_base/btn_minus");

            //LevelUpPlus
            UIEventTrigger LevelUpPlusEventTrigger = LevelUpPlus.GetComponent<UIEventTrigger>();
            if (LevelUpPlusEventTrigger == null)
            {
                LevelUpPlusEventTrigger = LevelUpPlus.AddComponent<UIEventTrigger>();
            }
            EventDelegate.Add(LevelUpPlusEventTrigger.onPress, new EventDelegate.Callback(this.OnPressLevelUpPlus));
            EventDelegate.Add(LevelUpPlusEventTrigger.onRelease, new EventDelegate.Callback(this.OnReleaseLevelUpPlus));

            //LevelUpMinus
            UIEventTrigger LevelUpMinusEventTrigger = LevelUpMinus.GetComponent<UIEventTrigger>();
            if (LevelUpMinusEventTrigger == null)
            {
                LevelUpMinusEventTrigger = LevelUpMinus.AddComponent<UIEventTrigger>();
            }
            EventDelegate.Add(LevelUpMinusEventTrigger.onPress, new EventDelegate.Callback(this.OnPressLevelUpMinus));
            EventDelegate.Add(LevelUpMinusEventTrigger.onRelease, new EventDelegate.Callback(this.OnReleaseLevelUpMinus));
        }

        TelmerioSelect.SetActive(false);
        TelmerioDetail.SetActive(false);
        TelmerioLevelUp.SetActive(true);
        // LvMax is the lower of the player's level cap and the unit's master max; e.g. level 20,
        // cap 50, level_max 40 gives LvMax 40 and LvUp 21, while a unit already at 40 gets LvUp 40
        // and a disabled level-up button.
        LvNow = Telmerio.trn.level;
        LvMax = ParameterUserProfile.OwnerProfile.levelCap;
        if (LvMax > Telmerio.mst.level_max)
        {
            LvMax = Telmerio.mst.level_max;
        }
        LvUp = LvNow >= LvMax ? LvNow : LvNow + 1;

        TelmerioLevelUp.FindComponent<UILabel>("level_up/base/Lv.num").text = LvNow.ToString();
        TelmerioLevelUp.FindComponent<UILabel>("level_up/up_base/Lv.num").text = LvUp.ToString();
        TelmerioLevelUp.FindComponent<UILabel>("level_up/point_base/num").text =
            GetStringOfNeedResourcePointForLevelUp(Telmerio, LvUp, LvMax);
        LabTelmerioSelect.TelmerioDetailInfoSetup(TelmerioLevelUp.FindGameObject("detail_window"), Telmerio, LvUp);

        TelmerioLevelUp.FindComponent<UIButton>("detail_window/btn_level_up").isEnabled = 
            (LvUp > LvNow) && LvUp <= LvMax ? true : false;
    }

    /// <summary>
    /// Lvアップ実行
    /// </summary>
    public void TelmerioLevelUpExec()
    {
        Debug.Log("TelmerioLevelUpExec()");
        // A cost above the owned rare points only shows a dialog; otherwise the level-up runs and
        // its callback rebuilds this panel from the unit's data.
        if (CalcNeedResourcePointForLevelUp(Telmerio, LvUp) > ParameterUserProfile.OwnerProfile.rarePoint)
        {
            ResourcePointShortConfirm();
        }
        else
        {
            StartCoroutine(LevelUpCoroutine(() => { TelmerioLevelUpSetup(); }));
        }
    }

    /// <summary>
    /// レア度を持つポイントが不足している場合の処理
    /// </summary>
    public static void ResourcePointShortConfirm()
    {
        // The localized message is split on commas and needs at least three parts: the first two
        // become the dialog texts and the third labels its single button, which just closes the
        // dialog.
        var texts = Messages.get(LocationEntityBase<Lobby_Lab>.getInstance().transform, 
            "ResourcePointShortConfirmNo").Split(',');
        var option = new Dictionary<DialogController.selector, DialogController.Customize>
        {
            { DialogController.selector.positiveButton, new DialogController.Customize { text = texts[2], action = () => { DialogController.setActive(false); }} },
        };
        DialogController.setActive(new string[] { texts[0], texts[1] }, option, DialogRequestManager.Request.RequestType.message);
    }

    IEnumerator LevelUpCoroutine(System.Action finishedCallback)
    {
        // The screen mask blocks input for the whole request and animation and is released on both
        // exit paths with the same key.
        ScreenMaskController.setActive(true, "LevelUpCoroutine");

        int result = 0;
        yield return LevelUpCommCoroutine((dat) => { result = dat; });
        if (result != 0)
        {
            ScreenMaskController.setActive(false, "LevelUpCoroutine");
            yield break;
        }

        // The panel is hidden and one frame passes before the effect is cloned from the template
        // object, so the template itself stays inactive and reusable.
        TelmerioLevelUp.SetActive(false);
        yield return true;

        GameObject TelmerioLevelUpEffectTmp = Instantiate(TelmerioLevelUpEffect) as GameObject;
        TelmerioLevelUpEffectTmp.transform.parent = TelmerioLevelUpEffect.transform.parent;
        TelmerioLevelUpEffectTmp.transform.localPosition = TelmerioLevelUpEffect.transform.localPosition;
        TelmerioLevelUpEffectTmp.transform.localScale = TelmerioLevelUpEffect.transform.localScale;
        TelmerioLevelUpEffectTmp.SetActive(true);

        Animator anim = TelmerioLevelUpEffectTmp.GetComponent<Animator>();
        SystemBase<AudioManager2>.Instance.ReqSE("FANFARE_S", "SE_Default"); // レベルアップ演出をここで開始
        anim.Rebind();
        anim.ResetTrigger("VIEW");
        anim.SetTrigger("IN");
        // Waits for the animator to leave the idle disable state after IN, then after OUT waits to
        // return to it; a touch or click ends either wait early.
        while (anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable") && !IsTouch())
        {
            yield return true;
        }

        anim.SetTrigger("OUT");

        while (!anim.GetCurrentAnimatorStateInfo(0).IsName("levelup@disable") && !IsTouch())
        {
            yield return true;
        }

        TelmerioLevelUpEffectTmp.SetActive(false);
        Destroy(TelmerioLevelUpEffectTmp);

        // If the profile manager is absent or not done reloading, one extra frame is yielded
        // before the callback runs.
        if (LocationEntityBase<OwnerProfileManager>.getInstance() == null ||
            !LocationEntityBase<OwnerProfileManager>.getInstance().isFinishReload())
        {
            yield return true;
        }

        if (finishedCallback != null) finishedCallback();

        ScreenMaskController.setActive(false, "LevelUpCoroutine");
    }

    bool IsTouch()
    {
        // touchCount is true on every frame a finger is down, while GetMouseButtonDown is true
        // only on the frame the button was pressed.
        return Input.touchCount > 0 || Input.GetMouseButtonDown(0);
    }

    IEnumerator LevelUpCommCoroutine(System.Action<int> callback)
    {
        LoadJsons_TuneUpInventoryLevel json = gameObject.GetComponent<LoadJsons_TuneUpInventoryLevel>();
        // Waits for any earlier request component on this object to finish before it is replaced
        // with a fresh one.
        while (json != null && !json.isLoaded())
        {
            yield return 0;
        }
        LoadJsons_TuneUpInventoryLevel loadJson = gameObject.ReAddingComponent<LoadJsons_TuneUpInventoryLevel>();
        LoadBase.isLoading(true, loadJson);
        loadJson.UserInventoryId = Telmerio.trn.userInventoryId;
        // Sends the number of levels to add, e.g. LvNow 20 and LvUp 25 send 5.
        loadJson.AddLevel = LvUp-LvNow;
        while (!loadJson.isLoaded())
        {
            yield return 0;
        }
        // The loading indicator is keyed by the same loader object it was enabled with.
        LoadBase.isLoading(false, loadJson);

        if (callback != null) callback(0);
    }

    public void TelmerioLevelUpMinus()
    {
        Debug.Log("TelmerioLevelUpMinus()");
        // Steps down by one but never below the current level, then refreshes the labels.
        if (LvUp > LvNow)
        {
            --LvUp;
        }
        TelmerioLevelUpDisp();
    }

    private void OnPressLevelUpMinus()
    {
        Debug.Log("OnPressLevelUpMinus()");
        // Restarting on press stops any earlier repeat, so only one hold coroutine per button
        // runs.
        if (PressLevelUpMinusCoroutine != null)
        {
            StopCoroutine(PressLevelUpMinusCoroutine);
        }
        PressLevelUpMinusCoroutine = StartCoroutine(CoLevelUpMinus());
    }
    private void OnReleaseLevelUpMinus()
    {
        Debug.Log("OnReleaseLevelUpMinus()");
        if (PressLevelUpMinusCoroutine != null)
        {
            StopCoroutine(PressLevelUpMinusCoroutine);
        }
        PressLevelUpMinusCoroutine = null;
    }

    private IEnumerator CoLevelUpMinus()
    {
        // The first step happens at once, then one every 0.5 s while held; e.g. LvNow 20, LvUp 35
        // goes to 25, then clamps to 20 and stops.
        while (LvUp > LvNow)
        {
            LvUp -= 10;
            if (LvUp < LvNow)
            {
                LvUp = LvNow;
            }
            TelmerioLevelUpDisp();

            yield return new WaitForSeconds(0.5f);
        }

    }

    public void TelmerioLevelUpPlus()
    {
        Debug.Log("TelmerioLevelUpPlus()");
        // Steps up by one but never past LvMax, then refreshes the labels.
        if (LvUp < LvMax)
        {
            ++LvUp;
        }
        TelmerioLevelUpDisp();
    }

    private void OnPressLevelUpPlus()
    {
        Debug.Log("OnPressLevelUpPlus()");
        if (PressLevelUpPlusCoroutine != null)
        {
            StopCoroutine(PressLevelUpPlusCoroutine);
        }
        PressLevelUpPlusCoroutine = StartCoroutine(CoLevelUpPlus());

    }
    private void OnReleaseLevelUpPlus()
    {
        Debug.Log("OnReleaseLevelUpPlus()");

        if (PressLevelUpPlusCoroutine != null)
        {
            StopCoroutine(PressLevelUpPlusCoroutine);
        }
        PressLevelUpPlusCoroutine = null;
    }

    private IEnumerator CoLevelUpPlus()
    {
        // Same hold behaviour upward; e.g. LvUp 21, LvMax 40 goes to 31, then clamps to 40 and the
        // loop ends.
        while (LvUp < LvMax)
        {
            LvUp += 10;
            if (LvUp > LvMax)
            {
                LvUp = LvMax;
            }
            TelmerioLevelUpDisp();

            yield return new WaitForSeconds(0.5f);
        }

    }

    public void TelmerioLevelUpDisp()
    {
        TelmerioLevelUp.FindComponent<UILabel>("level_up/up_base/Lv.num").text = LvUp.ToString();
        TelmerioLevelUp.FindComponent<UILabel>("level_up/point_base/num").text =
            GetStringOfNeedResourcePointForLevelUp(Telmerio, LvUp, LvMax);
        LabTelmerioSelect.TelmerioDetailInfoSetup(TelmerioLevelUp.FindGameObject("detail_window"), Telmerio, LvUp);

        // The button is enabled only when at least one level is chosen and the target is within
        // LvMax.
        TelmerioLevelUp.FindComponent<UIButton>("detail_window/btn_level_up").isEnabled = 
            (LvUp > LvNow) && LvUp <= LvMax ? true : false;
    }

    /// <summary>
    /// レアポイント表示（個別強化用）
    /// </summary>
    /// <param name="zoid">対象</param>
    /// <returns>対象ユニットのレアポイント</returns>
    private static string GetStringOfNeedResourcePointForLevelUp(MonsterJoin zoid, int lvup, int lvMax)
    {
        // A unit already at lvMax shows a dashed placeholder instead of a cost.
        if (zoid == null || zoid.trn.level == lvMax)
        {
            return "-----";
        }

        int pt = CalcNeedResourcePointForLevelUp(zoid, lvup);

        // An unaffordable cost is prefixed with the "[ff0000]" color tag so the label shows it in
        // that color.
        string ret = (pt <= ParameterUserProfile.OwnerProfile.rarePoint) ? string.Empty : "[ff0000]";
        ret += pt.ToString();

        return ret;
    }
    /// <summary>
    /// レアポイント表示（個別強化用）
    /// </summary>
    /// <param name="zoid">対象</param>
    /// <returns>対象ユニットのレアポイント</returns>
    private static int CalcNeedResourcePointForLevelUp(MonsterJoin zoid, int lvup)
    {
        int ret = 0;

        if (zoid == null)
        {
            return ret;
        }

        // A target at or below the current level costs nothing.
        if (lvup <= zoid.trn.level)
        {
            return ret;
        }

        // Master rows are keyed as rarity_level; the cost is the difference of their exp values,
        // e.g. rarity 3 from 20 to 25 uses rows "3_20" and "3_25" and returns exp(25) − exp(20),
        // or 0 if either row is missing.
        string key1 = zoid.mst.rare.ToString() + "_" + zoid.trn.level.ToString();
        MstBuildUp MstBuildUp1 = ILoadJsonUserDefault<MstBuildUp>.GetInstance().Get(key1);

        string key2 = zoid.mst.rare.ToString() + "_" + lvup.ToString();
        MstBuildUp MstBuildUp2 = ILoadJsonUserDefault<MstBuildUp>.GetInstance().Get(key2);

        if (MstBuildUp1 != null && MstBuildUp2 != null)
        {
            ret = MstBuildUp2.exp - MstBuildUp1.exp;
        }

        return ret;
    }

    #region PlayerGuide
    /// <summary>
    /// PlayerGuideWaitメッセージ表示中
    /// 非表示になるまで待つ
    /// </summary>
    /// <returns>次のチェック処理まで</returns>
    private IEnumerator Coroutine_ChckPlayerGuide_WaitGuide()
    {
        // Runs on PlayerGuide.CorutineRoot and polls each frame until no guide is executing, then
        // requests the guide stored in mCCPCode.
        while (APEvent_PlayerGuide.IsPlayerGuideExec())
        {
            yield return true;
        }
        //次のPlayerGuideを開始できるならやる
        APEvent_PlayerGuide.OnPlayerGuide(mCCPCode, true, mCCPAction, false);
    }
    #endregion

}
