/*
 * Drives one control (a toggle or a slider) on the options screen. It reads the options save, then
 * waits until loading has ended and any attached animator reports enabled. It then copies the
 * saved values into its widget and registers the widget in shared dictionaries keyed by name. User
 * changes come back through the Event_ handlers, which update the shared settings object, apply
 * side effects (audio volume, screen resolution, push tags, local notifications, the footer flag)
 * and store the save. All state sits on the Lobby_OtherSettings location instance, so every
 * control component on the screen reads and writes the same settings, save handle and widget
 * lists. A four-step state keeps the value-sync pass apart from user input, and several handlers
 * ignore events until it reaches Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class APEvent_Lobby_OtherSettings : APEvent_Lobby_ChildBase
{
    /// <summary>
    /// Tracks where this control is in the value-sync pass. It starts at Ready so that Update
    /// performs the first sync, and handlers compare it against Finish to tell user input apart
    /// from the sync's own writes.
    /// </summary>
    [SerializeField]
    SetObjectValuesStep objectValuesStep = SetObjectValuesStep.Ready;

    /// <summary>
    /// Toggle names for the battle graphic setting, indexed by GraphicQuality value: 0 is Low, 1 is
    /// Middle, 2 is High. The array holds three entries, so a stored graphic_quality_b is used here
    /// as an index from 0 to 2.
    /// </summary>
    public static string[] BATTLE_GRAPHIC_BTN_NAME = new string[3] { "btn_load_hightspeed_b", "btn_load_balance_b", "btn_load_highresolution_b" };
    /// <summary>
    /// Same order for the out-of-game graphic toggles. For example, a saved graphic_quality of 1
    /// selects "btn_load_balance".
    /// </summary>
    public static string[] OUTGAME_GRAPHIC_BTN_NAME = new string[3] { "btn_load_hightspeed", "btn_load_balance", "btn_load_highresolution" };

    // グラフィッククオリティ
    public enum GraphicQuality
    {
         Low = 0,           // 低
         Middle = 1,	    // 中
         High = 2,	        // 高
         /// <summary>
         /// Neither button-name array nor any of the graphic handlers below refers to this level.
         /// </summary>
         God = 3,           // 神
    };

    // パーティクル演出エフェクト
    public enum ParticleQuality
    {
        Low = 0,		// OFF
        Middle = 1,		// 限定
        High = 2,		// すべて
    };

    /// <summary>
    /// These static properties forward to the single Lobby_OtherSettings location instance, so
    /// every control component shares one settings object, one save handle and one set of widget
    /// lists. The getters assume the instance exists; the setters drop the value when it does not.
    /// </summary>
    public static Savedata_OtherSettings settings { get { return LocationEntityBase<Lobby_OtherSettings>.getInstance().settings; } set { if (LocationEntityBase<Lobby_OtherSettings>.getInstance()) LocationEntityBase<Lobby_OtherSettings>.getInstance().settings = value; } }
    /// <summary>
    /// Snapshot taken in SaveSetting_Load with Clone, kept beside the live settings as the
    /// comparison copy.
    /// </summary>
    public static Savedata_OtherSettings settings_old { get { return LocationEntityBase<Lobby_OtherSettings>.getInstance().settings_old; } set { if (LocationEntityBase<Lobby_OtherSettings>.getInstance()) LocationEntityBase<Lobby_OtherSettings>.getInstance().settings_old = value; } }
    public static SaveGame savesetting { get { return LocationEntityBase<Lobby_OtherSettings>.getInstance().savesetting; } set { if (LocationEntityBase<Lobby_OtherSettings>.getInstance()) LocationEntityBase<Lobby_OtherSettings>.getInstance().savesetting = value; } }
    /// <summary>
    /// Name-keyed registries filled by SetObjectValues. Handlers use them to find sibling widgets
    /// by GameObject name, such as "btn_bgm" or "Slider_bgm".
    /// </summary>
    public static Dictionary<string, UIToggle> m_toggle_list { get { return LocationEntityBase<Lobby_OtherSettings>.getInstance().m_toggle_list; } }
    public static Dictionary<string, UISlider> m_slider_list { get { return LocationEntityBase<Lobby_OtherSettings>.getInstance().m_slider_list; } }

    public bool isSetObjectValues
    {
        // True only after the sync has run and Update has moved the step on one frame later. The
        // graphic handlers use this to tell setup writes from user choices.
        get { return (objectValuesStep == SetObjectValuesStep.Finish); }
    }

    protected override Type backState()
    {
        // Type handed back to the base class as the state to return to.
        return typeof(LLState_Lobby_Other);
    }

    bool isAnimateStop
    {
        get
        {
            if (LocationEntityBase<Lobby_OtherSettings>.getInstance().animator)
            {
                // With an animator, the control is ready once that animator reports mecanim
                // enabled. Without one there is nothing to wait for, so the result is true.
                return LocationEntityBase<Lobby_OtherSettings>.getInstance().animator && LocationEntityBase<Lobby_OtherSettings>.getInstance().animator.isMecanimEnable;
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// 開始時処理
    /// </summary>
    void Awake()
    {
        // Registers in the location's event list first, so the location can reach this component.
        LocationEntityBase<Lobby_OtherSettings>.getInstance().APEvents.Add(this);

        // Only the first control to wake loads the save. Later controls find savesetting already
        // set and reuse the shared settings.
        if (savesetting == null)
        {
            savesetting = LocationDefault<BackGroundFrame>.getSaveInstance();
            SaveSetting_Load();
        }
    }

    private void Update()
    {
        // The first sync waits until the loader is idle and the window animator is ready, so
        // values are written into widgets in their final state.
        if (objectValuesStep == SetObjectValuesStep.Ready)
        {
            if (!LoadBase.isLoading())
            {
                if (isAnimateStop)
                {
                    objectValuesStep = SetObjectValuesStep.Execute;
                    // The step becomes Execute before SetObjectValues runs. Any of this
                    // component's handlers fired by those value writes therefore see
                    // isSetObjectValues as false and treat the writes as setup.
                    SetObjectValues();
                }
            }
        }
        else if (objectValuesStep == SetObjectValuesStep.Execute)
        {
            // 次のフレームに
            objectValuesStep = SetObjectValuesStep.Finish;
        }
    }

    void OnDisable()
    {
        // Only a completed sync is marked for reload. A component disabled mid-sync keeps its step
        // and carries on from Update.
        if (objectValuesStep == SetObjectValuesStep.Finish)
            objectValuesStep = SetObjectValuesStep.Reload;
    }

    void OnEnable()
    {
        // On re-enable the widgets are rewritten at once from the current settings, without the
        // loading and animation wait of the first pass. Update then moves Execute to Finish on the
        // next frame.
        if (objectValuesStep == SetObjectValuesStep.Reload)
        {
            objectValuesStep = SetObjectValuesStep.Execute;
            SetObjectValues();
        }
    }

    public static void DataClear()
    {
        // Replaces the shared settings with defaults and stores them at once; settings_old is left
        // as it was.
        settings = new Savedata_OtherSettings();
        savesetting.Store(settings);
    }

    /// <summary>
    /// Slider変更時に発動
    /// </summary>
    void Event_Slider_Change_BGM()
    {
        // name is this GameObject's name, so the handler reads the slider registered under its own
        // name ("Slider_bgm" when wired by SetObjectValues).
        settings.bgm_volume = m_slider_list[name].value;

        // Dragging to 0 unchecks btn_bgm and marks BGM off. Moving back to, say, 0.3 rechecks it
        // only if it was unchecked, so the toggle follows whether the volume is above zero.
        if (m_slider_list[name].value <= 0)
        {
            m_toggle_list["btn_bgm"].value = false;
            settings.on_bgm = false;
        }
        else if (!m_toggle_list["btn_bgm"].value)
        {
            m_toggle_list["btn_bgm"].value = true;
            settings.on_bgm = true;
        }

        // BGM音量を設定する
        SystemBase<AudioManager2>.Instance.SetCustomVolume(AudioManager2.eOptionKind.BGM, settings.bgm_volume);
        // The same volume goes to both AudioManager2 and AudioManager3D, and the save is stored on
        // every slider change.
        AudioManager3D.BGMCustomVolume = settings.bgm_volume;

        // 保存する
        SaveSetting_Save();
    }

    /// <summary>
    /// Slider変更時に発動
    /// </summary>
    void Event_Slider_Change_SE()
    {
        // Same rule as the BGM handler for sound effects: a value of zero or less unchecks btn_se,
        // and a positive value rechecks it.
        settings.se_volume = m_slider_list[name].value;

        if (m_slider_list[name].value <= 0)
        {
            m_toggle_list["btn_se"].value = false;
            settings.on_se = false;
        }
        else if (!m_toggle_list["btn_se"].value)
        {
            m_toggle_list["btn_se"].value = true;
            settings.on_se = true;
        }

        // SE音量を設定する
        SystemBase<AudioManager2>.Instance.SetCustomVolume(AudioManager2.eOptionKind.SE, settings.se_volume);
        AudioManager3D.SECustomVolume = settings.se_volume;

        // 保存する
        SaveSetting_Save();
    }

    /// <summary>
    /// Slider変更時に発動. The sound manager has no voice volume, so the voice setting is only
    /// kept in the save.
    /// </summary>
    void Event_Slider_Change_VOICE()
    {
        settings.voice_volume = m_slider_list[name].value;

        // Same zero rule as BGM and SE, driving the btn_voice toggle and on_voice.
        if (m_slider_list[name].value <= 0)
        {
            m_toggle_list["btn_voice"].value = false;
            settings.on_voice = false;
        }
        else if (!m_toggle_list["btn_voice"].value)
        {
            m_toggle_list["btn_voice"].value = true;
            settings.on_voice = true;
        }

        // 保存する
        SaveSetting_Save();
    }

    void Event_Sound_Switch()
    {
        // The lookup comes before the switch, so this object must already be registered in
        // m_toggle_list. Only btn_bgm and btn_se have branches; any other name falls through and
        // does nothing.
        UIToggle obj = m_toggle_list[name];

        switch (name)
        {
            case "btn_bgm":
                var slider_bgm = m_slider_list["Slider_bgm"];
                // Turning on takes the volume from DevelopPlayerSettings' othersettings, not from
                // the last slider position; turning off sets 0. For example, off gives bgm_volume
                // 0 and moves Slider_bgm to 0.
                if (obj.value)
                    settings.bgm_volume = DevelopPlayerSettings.instance.othersettings.bgm_volume;
                else
                    settings.bgm_volume = 0;

                settings.on_bgm = obj.value;

                // Writing the slider keeps its position in line with the toggle state just chosen.
                slider_bgm.value = settings.bgm_volume;

                // BGM音量を設定する
                SystemBase<AudioManager2>.Instance.SetCustomVolume(AudioManager2.eOptionKind.BGM, settings.bgm_volume);
                AudioManager3D.BGMCustomVolume = settings.bgm_volume;
                break;
            case "btn_se":
                var slider_se = m_slider_list["Slider_se"];
                // Same steps as the BGM branch, using Slider_se and the SE volume.
                if (obj.value)
                    settings.se_volume = DevelopPlayerSettings.instance.othersettings.se_volume;
                else
                    settings.se_volume = 0;

                settings.on_se = obj.value;

                slider_se.value = settings.se_volume;

                // SE音量を設定する
                SystemBase<AudioManager2>.Instance.SetCustomVolume(AudioManager2.eOptionKind.SE, settings.se_volume);
                AudioManager3D.SECustomVolume = settings.se_volume;
                break;
        }
        return;
    }

    //****************************************
    // 演出設定
    //****************************************

    /// <summary>
    /// 固定カメラON(カメラをぶらつかせる)
    /// </summary>
    void Event_Camera_On()
    {
        // On and Off are the only writers of fix_camera in this class: On stores 0.0 and Off
        // stores 1.0, each saved at once.
        settings.fix_camera = 0.0f;
        SaveSetting_Save();
    }

    /// <summary>
    /// 固定カメラOFF(カメラをぶらつかせない。restore_cameraをしていない場合は有効にならない)
    /// </summary>
    void Event_Camera_Off()
    {
        settings.fix_camera = 1.0f;
        SaveSetting_Save();
    }

    //****************************************
    // グラフィック設定
    //****************************************

    /// <summary>
    /// グラフィック最高値
    /// </summary>
    void Event_Graphic_HIGH()
    {
        // Runs from a toggle's onChange, so it fires on both check and uncheck. Only a checked
        // toggle on this component's own GameObject goes on.
        UIToggle checkObject = this.gameObject.GetComponent<UIToggle>();
        if (!checkObject || !checkObject.value)
            return;

        // Before the sync finishes, a checked toggle is a setup write. If it matches the saved
        // level it is only set again with Set(true); nothing is saved or applied.
        if (!isSetObjectValues)
        {
            // データ設定時
            if (checkObject == null)
                return;

            // 値が違うならゲームから戻った、とみなして通常処理を行う
            if (settings.graphic_quality != (int)GraphicQuality.High)
            {
                // チェックを入れ直す
                checkObject.SetVaule(false);
                // If the saved level differs, this toggle unchecks itself and checks the toggle
                // for the saved level. For example, a saved 0 checks "btn_load_hightspeed".
                checkObject = m_toggle_list[OUTGAME_GRAPHIC_BTN_NAME[settings.graphic_quality]];
                if (checkObject)
                {
                    checkObject.SetVaule(true);
                }

                return;
            }

            // データ設定するだけ
            checkObject.Set(true);
            return;
        }

        int reqScreenCategory = (int)GraphicQuality.High;
        // A level is accepted only if ScreenResolutionSettings has an entry at that index; High
        // (2) needs at least three entries. Otherwise an error dialog appears and nothing changes.
        if (LoaderSetting.instance.ScreenResolutionSettings.Count > reqScreenCategory)
        {
            // The level is stored, then saved, then applied through ScreenResolution, so the saved
            // level matches the one applied.
            settings.graphic_quality = (int)reqScreenCategory;

            // 設定を保存
            SaveSetting_Save();

            // 変更
            SingletonByMonoBehaviour<ScreenResolution>.Instance.Set((int)reqScreenCategory);
        }
        else
        {
            Event_Graphic_Missing(string.Format("設定が変更できませんでした [{0}]", reqScreenCategory));
        }
    }

    /// <summary>
    /// グラフィッククオリティ中
    /// </summary>
    void Event_Graphic_MIDDLE()
    {
        // Same flow as Event_Graphic_HIGH for Middle (1), which needs at least two resolution
        // entries.
        UIToggle checkObject = this.gameObject.GetComponent<UIToggle>();
        if (!checkObject || !checkObject.value)
            return;

        if (!isSetObjectValues)
        {
            // データ設定時
            if (checkObject == null)
                return;

            // 値が違うならゲームから戻った、とみなして通常処理を行う
            if (settings.graphic_quality != (int)GraphicQuality.Middle)
            {
                // チェックを入れ直す
                checkObject.SetVaule(false);
                // For example, with a saved graphic_quality of 2 this toggle unchecks itself and
                // "btn_load_highresolution" is checked.
                checkObject = m_toggle_list[OUTGAME_GRAPHIC_BTN_NAME[settings.graphic_quality]];
                if (checkObject)
                {
                    checkObject.SetVaule(true);
                }

                return;
            }

            // データ設定するだけ
            checkObject.Set(true);
            return;
        }

        int reqScreenCategory = (int)GraphicQuality.Middle;
        if (LoaderSetting.instance.ScreenResolutionSettings.Count > reqScreenCategory)
        {
            settings.graphic_quality = (int)reqScreenCategory;

            // 設定を保存
            SaveSetting_Save();

            // 変更
            SingletonByMonoBehaviour<ScreenResolution>.Instance.Set((int)reqScreenCategory);
        }
        else
        {
            Event_Graphic_Missing(string.Format("設定が変更できませんでした [{0}]", reqScreenCategory));
        }
    }

    /// <summary>
    /// グラフィッククオリティ低
    /// </summary>
    void Event_Graphic_LOW()
    {
        // Same flow for Low (0); a ScreenResolutionSettings list with at least one entry accepts
        // it.
        UIToggle checkObject = this.gameObject.GetComponent<UIToggle>();
        if (!checkObject || !checkObject.value)
            return;

        // データ設定時
        if (!isSetObjectValues)
        {
            if (checkObject == null)
                return;

            if (settings.graphic_quality != (int)GraphicQuality.Low)
            {
                // チェックを入れ直す
                checkObject.SetVaule(false);
                // For example, a saved 1 rechecks "btn_load_balance" instead of this toggle.
                checkObject = m_toggle_list[OUTGAME_GRAPHIC_BTN_NAME[settings.graphic_quality]];
                if (checkObject)
                {
                    checkObject.SetVaule(true);
                }

                return;
            }

            // データ設定するだけ
            checkObject.Set(true);
            return;
        }

        int reqScreenCategory = (int)GraphicQuality.Low;
        if (LoaderSetting.instance.ScreenResolutionSettings.Count > reqScreenCategory)
        {
            settings.graphic_quality = (int)reqScreenCategory;

            // 設定を保存
            SaveSetting_Save();

            // 変更
            SingletonByMonoBehaviour<ScreenResolution>.Instance.Set((int)reqScreenCategory);
        }
        else
        {
            Event_Graphic_Missing(string.Format("設定が変更できませんでした [{0}]", reqScreenCategory));
        }
    }

    /// <summary>
    /// グラフィッククオリティ最高値
    /// </summary>
    void Event_Graphic_HIGH_b()
    {
        // Battle variant: the same checks, but against graphic_quality_b and
        // BATTLE_GRAPHIC_BTN_NAME. It is still gated on the ScreenResolutionSettings count.
        UIToggle checkObject = this.gameObject.GetComponent<UIToggle>();
        if (!checkObject || !checkObject.value)
            return;

        // データ設定時
        if (!isSetObjectValues)
        {
            if (checkObject == null)
                return;

            if (settings.graphic_quality_b != (int)GraphicQuality.High)
            {
                // チェックを入れ直す
                checkObject.SetVaule(false);
                checkObject = m_toggle_list[BATTLE_GRAPHIC_BTN_NAME[settings.graphic_quality_b]];
                if (checkObject)
                {
                    checkObject.SetVaule(true);
                }

                return;
            }
            checkObject.Set(true);

            return;
        }

        int reqScreenCategory = (int)GraphicQuality.High;
        if (LoaderSetting.instance.ScreenResolutionSettings.Count > reqScreenCategory)
        {
            // The level is only stored and saved; unlike the out-of-game handlers, no
            // ScreenResolution.Set call follows.
            settings.graphic_quality_b = (int)reqScreenCategory;

            // 設定を保存
            SaveSetting_Save();
        }
        else
        {
            Event_Graphic_Missing(string.Format("設定が変更できませんでした [{0}]", reqScreenCategory));
        }
    }

    /// <summary>
    /// グラフィッククオリティ中
    /// </summary>
    void Event_Graphic_MIDDLE_b()
    {
        UIToggle checkObject = this.gameObject.GetComponent<UIToggle>();
        if (!checkObject || !checkObject.value)
            return;

        // データ設定時
        if (!isSetObjectValues)
        {
            if (checkObject == null)
                return;

            if (settings.graphic_quality_b != (int)GraphicQuality.Middle)
            {
                // チェックを入れ直す
                checkObject.SetVaule(false);
                // The fallback index comes from graphic_quality_b; for example, 0 selects
                // "btn_load_hightspeed_b".
                checkObject = m_toggle_list[BATTLE_GRAPHIC_BTN_NAME[settings.graphic_quality_b]];
                if (checkObject)
                {
                    checkObject.SetVaule(true);
                }

                return;
            }
            checkObject.Set(true);

            return;
        }

        int reqScreenCategory = (int)GraphicQuality.Middle;
        if (LoaderSetting.instance.ScreenResolutionSettings.Count > reqScreenCategory)
        {
            settings.graphic_quality_b = (int)reqScreenCategory;

            // 設定を保存
            SaveSetting_Save();
        }
        else
        {
            Event_Graphic_Missing(string.Format("設定が変更できませんでした [{0}]", reqScreenCategory));
        }
    }

    /// <summary>
    /// グラフィッククオリティ低
    /// </summary>
    void Event_Graphic_LOW_b()
    {
        // Low battle variant, following the same steps as the High and Middle battle handlers.
        var checkObject = this.gameObject.GetComponent<UIToggle>();
        if (!checkObject || !checkObject.value)
            return;

        // データ設定時
        if (!isSetObjectValues)
        {
            if (checkObject == null)
                return;

            if (settings.graphic_quality_b != (int)GraphicQuality.Low)
            {
                // チェックを入れ直す
                checkObject.SetVaule(false);
                // For example, a saved graphic_quality_b of 2 checks "btn_load_highresolution_b"
                // and leaves this toggle unchecked.
                checkObject = m_toggle_list[BATTLE_GRAPHIC_BTN_NAME[settings.graphic_quality_b]];
                if (checkObject)
                {
                    checkObject.SetVaule(true);
                }

                return;
            }
            checkObject.Set(true);

            return;
        }

        int reqScreenCategory = (int)GraphicQuality.Low;
        if (LoaderSetting.instance.ScreenResolutionSettings.Count > reqScreenCategory)
        {
            settings.graphic_quality_b = (int)reqScreenCategory;

            // 設定を保存
            SaveSetting_Save();
        }
        else
        {
            Event_Graphic_Missing(string.Format("設定が変更できませんでした [{0}]", reqScreenCategory));
        }
    }

    /// <summary>
    /// グラフィッククオリティ指定の値が無かった場合
    /// </summary>
    void Event_Graphic_Missing(string message)
    {
        // The dialog offers one cancel button labelled "閉じる", whose action only closes the dialog.
        var select = new Dictionary<DialogController.selector, DialogController.Customize>()
        {
            {
                DialogController.selector.cancel,
                new DialogController.Customize
                {
                    text	= "閉じる",
                    action = () =>
                        {
                            DialogController.setActive(false);
                        }
                }
            },
        };
        // Shown as a message request with the title "エラー" and the passed text, which ends with the
        // requested level in brackets, e.g. "[2]".
        DialogController.setActive(new string[] { "エラー", message }, select, DialogRequestManager.Request.RequestType.message);
    }

    //****************************************
    // プッシュ受信設定
    //****************************************

    /// <summary>
    /// ランブルボックス＆ランブルボール通知ON
    /// </summary>
    void Event_Push_On()
    {
        // Ignored until the sync has finished, so writing saved values into the toggles cannot
        // itself send a tag or store the save.
        if(objectValuesStep != SetObjectValuesStep.Finish)
            return;

        // Returning when the value already matches keeps repeated events from resending the tag or
        // rewriting the save.
        if(settings.on_push)
            return;
        
        // プッシュ通知ON
        settings.on_push = true;

        // タグを更新
        GrowthPush.GetInstance().SetTag( "PushNotification", "ON" );

        // The save is stored after the remote tag call for "PushNotification".
        SaveSetting_Save();
    }

    /// <summary>
    /// ランブルボックス＆ランブルボール通知OF
    /// </summary>
    void Event_Push_Off()
    {
        if (objectValuesStep != SetObjectValuesStep.Finish)
            return;

        // Mirror of Event_Push_On: it leaves when push is already off, otherwise it clears the
        // flag, sends "OFF" and saves.
        if (!settings.on_push)
            return;

        // プッシュ通知OFF
        settings.on_push = false;
        
        // タグを更新
        GrowthPush.GetInstance().SetTag( "PushNotification", "OFF" );

        SaveSetting_Save();
    }

    /// <summary>
    /// ローカルプッシュ通知ON
    /// </summary>
    void Event_Container_On()
    {
        if (objectValuesStep != SetObjectValuesStep.Finish)
            return;

        if (settings.on_local_push)
            return;

        // プッシュ通知ON
        settings.on_local_push = true;
        // Both the On and Off paths end in CallResetLocalNotifications after the flag changes.
        SystemBase<LocalPush>.Instance.CallResetLocalNotifications();

        SaveSetting_Save();
    }

    /// <summary>
    /// ローカルプッシュ通知OFF
    /// </summary>
    void Event_Container_Off()
    {
        if (objectValuesStep != SetObjectValuesStep.Finish)
            return;

        if (!settings.on_local_push)
            return;

        // プッシュ通知OFF
        settings.on_local_push = false;
        // Only the Off path also clears LocalPush.updateOpenedTime, before the reset call.
        LocalPush.updateOpenedTime = false;
        SystemBase<LocalPush>.Instance.CallResetLocalNotifications();

        SaveSetting_Save();
    }

    /// <summary>
    /// フレンド対戦検知ON
    /// </summary>
    void Event_FriendMatch_On()
    {
        if (objectValuesStep != SetObjectValuesStep.Finish)
            return;

        if (settings.on_frindmatch)
            return;

        // フレンド試合検知
        if (SystemBase<LobbyFooterController>.Instance != null)
        {
            // The footer controller is optional; when it is missing, only the saved flag changes.
            SystemBase<LobbyFooterController>.Instance.IsFriendMatchInfo = true;
        }

        settings.on_frindmatch = true;

        SaveSetting_Save();
    }

    /// <summary>
    /// フレンド対戦検知OFF
    /// </summary>
    void Event_FriendMatch_Off()
    {
        if (objectValuesStep != SetObjectValuesStep.Finish)
            return;

        if (!settings.on_frindmatch)
            return;

        // フレンド試合検知
        if (SystemBase<LobbyFooterController>.Instance != null)
        {
            SystemBase<LobbyFooterController>.Instance.IsFriendMatchInfo = false;
        }

        settings.on_frindmatch = false;

        SaveSetting_Save();
    }

    void Attach_Battle_Window(VALVORIASendMessageTelegram args)
    {
        // Stores the window's animator and GameObject on the shared location instance, where
        // isAnimateStop and BattleConfigClose read them back.
        LocationEntityBase<Lobby_OtherSettings>.getInstance().animator = args.gameObject.GetComponent<BRINENEX_Animator_Controll>();
        LocationEntityBase<Lobby_OtherSettings>.getInstance().battleWindow = args.gameObject;

        // The panel is searched for under popup_window/scroll_view. If that path is missing, panel
        // stays null and the redraw timer does nothing.
        UnityEngine.Transform panelTransform = args.gameObject.transform.Find("popup_window/scroll_view");
        UIPanel panel = null;
        if (panelTransform)
        {
            panel = panelTransform.GetComponentInChildren<UIPanel>();
        }

        if (LocationEntityBase<Lobby_OtherSettings>.getInstance().animator)
        {
            // The animator is set to start in its STOP state and is switched to STOP now.
            LocationEntityBase<Lobby_OtherSettings>.getInstance().animator.AwakeType = BRINENEX_Animator_Controll.types.STOP;
            LocationEntityBase<Lobby_OtherSettings>.getInstance().animator.setBool(BRINENEX_Animator_Controll.types.STOP);
        }

        // The first timer's condition is LoadBase.isLoading(). Its completion re-reads the
        // animator from the location instance and, if it is still there, sets IN.
        var timer = args.gameObject.AddComponent<Timer>().setTaskName("check setactive");
        timer.WaitForCallback(() =>
        {
            return LoadBase.isLoading();
        }, 0.01f, () =>
        {
            if (LocationEntityBase<Lobby_OtherSettings>.getInstance().animator)
            {
                LocationEntityBase<Lobby_OtherSettings>.getInstance().animator.setBool(BRINENEX_Animator_Controll.types.IN);
            }
        });

        // UISroll Barが出ないので手動で再描画させる
        var timer2 = args.gameObject.AddComponent<Timer>().setTaskName("Attach_Battle_Window");

        // The condition callback does the work: it marks the panel dirty and returns true. The
        // completion callback is empty.
        timer2.WaitForCallback(() =>
        {
            Debug.Log("set derty @ {0}", panel);
            if (panel)
            {
                panel.SetDirty();
            }
            return true;
        }, 0.01f, () =>
        {
        });
    }

    /// <summary>
    /// オプション内バトル戻る：イベント発生
    /// </summary>
    void Event_Select_Back_Battle()
    {
        // The close coroutine runs on the Quest location instance, and without it the back event
        // does nothing. Because Unity ties a coroutine to the MonoBehaviour that started it, the
        // close sequence does not depend on this control staying active.
        if (!LocationEntityBase<Quest>.getInstance()) return;

        LocationEntityBase<Quest>.getInstance().StartCoroutine(BattleConfigClose());
    }

    // 閉じるまでウェイトさせて親を不活性にする
    IEnumerator BattleConfigClose()
    {
        // Waits one frame before starting the out animation.
        yield return true;

        var animator = LocationEntityBase<Lobby_OtherSettings>.getInstance().animator;
        if (animator)
        {
            animator.setBool(BRINENEX_Animator_Controll.types.OUT);

            // Polls once per frame until the animator reports mecanim either disabled or enabled;
            // the loop has no timeout.
            while (true)
            {
                if (animator.isMecanimDisable || animator.isMecanimEnable)
                    break;

                yield return true;
            }

            yield return new WaitForSeconds(0.5f);

            // After a further half second, the location's state is removed from BackGroundFrame.
            // Without an animator, nothing is removed.
            LocationEntityBase<BackGroundFrame>.RemoveLocation(LocationEntityBase<Lobby_OtherSettings>.getInstance().state);
        }
    }

    public static void SaveSetting_Save()
    {
        // Stores the whole shared settings object. The handlers that change a value call this, so
        // the save holds their latest state.
        savesetting.Store(settings);
    }

    public static void SaveSetting_Load()
    {
        // A null read is replaced by defaults, which are written back at once before the
        // comparison copy is taken.
        settings = savesetting.Read<Savedata_OtherSettings>();

        if (settings == null)
        {
            settings = new Savedata_OtherSettings();
            SaveSetting_Save();
        }

        // 比較用に元データをコピー
        settings_old = settings.Clone();
    }

    /// <summary>
    /// 値を画面に設定
    /// </summary>
    void SetObjectValues()
    {
        // Unity's == null is true for destroyed objects, so a stale entry under this name is
        // removed and the current widget can be registered again below.
        if (m_toggle_list.ContainsKey(name))
        {
            // 消えているオブジェクト
            if (m_toggle_list[name] == null)
                m_toggle_list.Remove(name);
        }

        if (m_slider_list.ContainsKey(name))
        {
            // 消えているオブジェクト
            if (m_slider_list[name] == null)
                m_slider_list.Remove(name);
        }

        UIToggle checkboxObject = this.gameObject.GetComponent<UIToggle>();
        UISlider sliderObject = this.gameObject.GetComponent<UISlider>();
        // A GameObject with neither widget is skipped. Otherwise the case for its name expects the
        // matching component to be present.
        if (sliderObject == null && checkboxObject == null)
            return;

        bool value;
        // Each case copies one saved value into this widget and registers it under its name.
        // On/off pairs give the off toggle the inverse; for example, on_push true leaves
        // btn_push_on checked and btn_push_off unchecked.
        switch (name)
        {
            // OTHER OPTION
            case "btn_bgm":
                checkboxObject.value = settings.on_bgm;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_se":
                checkboxObject.value = settings.on_se;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_voice":
                checkboxObject.value = settings.on_voice;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "Slider_bgm":
                sliderObject.value = settings.bgm_volume;
                // The saved volume is written into the slider before its change handler is added
                // in this pass.
                sliderObject.onChange.Add(new EventDelegate(this, "Event_Slider_Change_BGM"));
                if (!m_slider_list.ContainsKey(name))
                    m_slider_list.Add(name, sliderObject);
                break;
            case "Slider_se":
                sliderObject.value = settings.se_volume;
                sliderObject.onChange.Add(new EventDelegate(this, "Event_Slider_Change_SE"));
                if (!m_slider_list.ContainsKey(name))
                    m_slider_list.Add(name, sliderObject);
                break;
            case "Slider_voice":
                sliderObject.value = settings.voice_volume;
                sliderObject.onChange.Add(new EventDelegate(this, "Event_Slider_Change_VOICE"));
                if (!m_slider_list.ContainsKey(name))
                    m_slider_list.Add(name, sliderObject);
                break;

            // PUSH OPTION
            case "btn_lp_on":
                checkboxObject.value = settings.on_push_lp;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_lp_off":
                checkboxObject.value = !settings.on_push_lp;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_event_on":
                checkboxObject.value = settings.on_push_event;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_event_off":
                checkboxObject.value = !settings.on_push_event;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_info_on":
                checkboxObject.value = settings.on_push_info;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_info_off":
                checkboxObject.value = !settings.on_push_info;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;

            // BATTLE OPTION
            case "btn_camera_on":
                checkboxObject.value = settings.on_camera;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_camera_off":
                checkboxObject.value = !settings.on_camera;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;

            // Growth-Push同期
            case "btn_push_on":
                // For the push, local push and friend-match toggles, registration comes before the
                // value write.
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                // btn_push_on is written only when its value differs from on_push.
                if (settings.on_push != checkboxObject.value)
                    checkboxObject.value = settings.on_push;
                break;
            case "btn_push_off":
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                checkboxObject.value = !settings.on_push;
                break;
            // ローカルプッシュ設定用
            case "btn_container_on":
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                checkboxObject.value = (settings.on_local_push);
                break;
            case "btn_container_off":
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                checkboxObject.value = !(settings.on_local_push);
                break;

            // フレンド対戦検知,
            case "btn_friendmatch_on":
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);

                checkboxObject.value = settings.on_frindmatch;
                break;
            case "btn_friendmatch_off":
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);

                checkboxObject.value = !settings.on_frindmatch;
                break;

            // GRAPHIC OPTION
            case "btn_load_hightspeed":
                // Exactly one of the three out-of-game graphic toggles ends up checked, the one
                // matching graphic_quality; for example, 1 checks only btn_load_balance.
                checkboxObject.value = (settings.graphic_quality == (int)GraphicQuality.Low);
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_load_balance":
                checkboxObject.value = (settings.graphic_quality == (int)GraphicQuality.Middle);
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_load_highresolution":
                checkboxObject.value = (settings.graphic_quality == (int)GraphicQuality.High);
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_load_hightspeed_b":
                value = (settings.graphic_quality_b == (int)GraphicQuality.Low);
                // The battle graphic toggles are written only when their value differs from the
                // computed one.
                if (checkboxObject.value != value)
                {
                    checkboxObject.value = value;
                }
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_load_balance_b":
                value = (settings.graphic_quality_b == (int)GraphicQuality.Middle);
                if (checkboxObject.value != value)
                {
                    checkboxObject.value = value;
                }
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_load_highresolution_b":
                value = (settings.graphic_quality_b == (int)GraphicQuality.High);
                if (checkboxObject.value != value)
                {
                    checkboxObject.value = value;
                }
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_nameplate_on":
                checkboxObject.value = settings.is_disp_name;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            case "btn_nameplate_off":
                checkboxObject.value = !settings.is_disp_name;
                if (!m_toggle_list.ContainsKey(name))
                    m_toggle_list.Add(name, checkboxObject);
                break;
            default:

                break;
        }
        return;
    }

    /// <summary>
    /// イベント設定
    /// </summary>
    void Attach(VALVORIASendMessageTelegram arg)
    {
        UIToggle checkObject;

        // Wires each graphic toggle's onChange to the handler for its level, keyed by the sent
        // object's name. An object without a UIToggle ends the call. The handlers are bound to
        // this component and read the UIToggle on this component's own GameObject.
        switch (arg.gameObject.name)
        {
            case "btn_load_hightspeed_b":
                checkObject = arg.gameObject.GetComponent<UIToggle>();
                if (checkObject == null) return;
                EventDelegate.Add(checkObject.onChange, Event_Graphic_LOW_b);
                break;
            case "btn_load_balance_b":
                checkObject = arg.gameObject.GetComponent<UIToggle>();
                if (checkObject == null) return;
                EventDelegate.Add(checkObject.onChange, Event_Graphic_MIDDLE_b);
                break;
            case "btn_load_highresolution_b":
                checkObject = arg.gameObject.GetComponent<UIToggle>();
                if (checkObject == null) return;
                EventDelegate.Add(checkObject.onChange, Event_Graphic_HIGH_b);
                break;
            case "btn_load_hightspeed":
                checkObject = arg.gameObject.GetComponent<UIToggle>();
                if (checkObject == null) return;
                EventDelegate.Add(checkObject.onChange, Event_Graphic_LOW);
                break;
            case "btn_load_balance":
                checkObject = arg.gameObject.GetComponent<UIToggle>();
                if (checkObject == null) return;
                EventDelegate.Add(checkObject.onChange, Event_Graphic_MIDDLE);
                break;
            case "btn_load_highresolution":
                checkObject = arg.gameObject.GetComponent<UIToggle>();
                if (checkObject == null) return;
                EventDelegate.Add(checkObject.onChange, Event_Graphic_HIGH);
                break;
        }
    }

    /// <summary>
    /// データ取得
    /// </summary>
    private enum SetObjectValuesStep
    {
        /// <summary>
        /// Ready waits for the first sync in Update, and Execute marks a sync in progress for one
        /// frame. Finish lets the user-driven handlers act. Reload is set by OnDisable after a
        /// finished sync and makes OnEnable sync again.
        /// </summary>
        Ready = 0,      // 準備中
        Execute,        // 実行
        Finish,         // 実行完了
        Reload,		// リロード
    }
}
