/*
 * Runs one VSequence playback as a game state. A constructor resolves the event id and stores a
 * resume record; the id is zeroed when the sequence was already seen and a first-time check
 * applies. Execute then loads the VSequence location, or ends at once when the id is zero or its
 * file is missing. Ending goes through a coroutine that waits for playback to finish, then
 * switches to the stored follow-up state or removes the additive state. Close runs the end
 * callbacks and logs the id as shown. Static helpers start sequences from banners, read or delete
 * the resume record and offer a resume dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/**
VSequence管理モード状態。

*/
public class LLState_VSequence : LLState_Base<VSequence>
{
    /// <summary>
    /// Names must match the type names Init stores in Savedata_VSequence.state, because Resume
    /// parses that string back with Enum.Parse, which throws on an unknown name.
    /// </summary>
    public enum StateType
    {
        LLState_LoginCheck,
        LLState_Lobby,
        LLState_Quest,
        LLState_Lobby_Dungeon,

    }


    /// <summary>
    /// Set only by the four-argument constructor; Execute copies both flags onto the VSequence
    /// instance.
    /// </summary>
    public bool UseEyecatchflag;
    public bool isEyecatch;

    /** 対象id */
    private long m_EventId;

    /** sequenece終了後に実行される処理 */
    private Action endofsequence;
    /** next state */
    protected ILocationLoaderOnState toState;
    /** 初回のみに制限する */
    public bool isCheckFirsttime;
    public Action preAction;



    /// <summary>
    /// Rebuilds the state from a resume record instead of calling Init, so no new record is stored
    /// and no first-time check runs.
    /// </summary>
    public LLState_VSequence(Savedata_VSequence save)
    {
        endofsequence = delegate
        {
            Debug.Log("call VSequene.endofsequence");
        };
        Resume(save);
    }
    public LLState_VSequence(long num, Action tocallback, bool isCheckSavedata = false)
    {
        endofsequence = delegate
        {
            Debug.Log("call VSequene.endofsequence");
        };
        // Must be set before Init, which reads it for plain id arguments.
        isCheckFirsttime = isCheckSavedata;
        Init(num, tocallback);
    }
    public LLState_VSequence(long num, Action tocallback, bool isCheckSavedata, bool iseyecacth)
    {
        endofsequence = delegate
        {
            Debug.Log("call VSequene.endofsequence");
        };
        UseEyecatchflag = true;
        isEyecatch = iseyecacth;
        isCheckFirsttime = isCheckSavedata;
        Init(num, tocallback);
    }
    public LLState_VSequence(long num)
    {
        endofsequence = delegate
        {
            Debug.Log("call VSequene.endofsequence");
        };
        Init(num);
    }
    /// <summary>
    /// Init resolves args as the LLState_LoginCheck type, a QuestCheckTelegram, or anything whose
    /// ToString parses as a long; isCheckFirsttime stays false here.
    /// </summary>
    public LLState_VSequence(object args, ILocationLoaderOnState to)
    {
        endofsequence = delegate
        {
            Debug.Log("call VSequene.endofsequence");
        };
        Init(args, null, to);
    }
    public LLState_VSequence(object args, Action tocallback, ILocationLoaderOnState to)
    {
        endofsequence = delegate
        {
            Debug.Log("call VSequene.endofsequence");
        };
        Init(args, tocallback, to);
    }

    public long[] tutorialIds { get { return LoadJsons_MstTutorial.tutorialIds; } }

    /// <summary>
    /// Zero means nothing to play, either because no id was found or because a first-time check
    /// cleared it.
    /// </summary>
    public bool isEvent { get { return 0 != m_EventId; } }

    /**
    前回保存状態が存在するかどうか
    */
    public static bool isSavedata()
    {
        var save = getSavedata();
        return null == save ? false : !string.IsNullOrEmpty(save.state);
    }
    public static bool isADVPart(out Savedata_VSequence adv)
    {
        adv = getSavedata();
        // A record counts as an ADV part only with a non-empty state and a positive event id; adv
        // is still set to the record even when the answer is false.
        var ans = null == adv ? false : !string.IsNullOrEmpty(adv.state) && 0 < adv.eventid;
        Debug.Log("LLState_VSequence. isAdv? {0} / {1} / {2}",
           ans, null == adv ? "empty" : adv.state, null == adv ? 0 : adv.eventid);
        return ans;
    }
    /**
    セーブデータ削除
    */
    public static void DeleteSaveData()
    {
        LocationDefault<BackGroundFrame>.getSaveInstance().Delete<Savedata_VSequence>();
    }
    /**
    遷移先状態取得
    */
    public static ILocationLoaderOnState getToState()
    {
        // Looks only at getStateInstance; when this returns null, the end coroutine checks
        // getAdditionStateInstance separately.
        return null == LocationEntityBase<BackGroundFrame>.getInstance().getStateInstance<LLState_VSequence>() ? null :
            LocationEntityBase<BackGroundFrame>.getInstance().getStateInstance<LLState_VSequence>().toState;
    }
    /**
    @brief このメソッドを呼び出すことによってLLState_VSequenceを終了させて、遷移先状態に遷移させることができる
    */
    public static void callStateEnd()
    {
        // Does nothing when no BackGroundFrame instance exists, since the coroutine needs it as
        // host.
        if(LocationEntityBase<BackGroundFrame>.getInstance())
        {
            LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(callStateEndCoroutine(true));
        }

    }
    public static void callStateEndAllFinish()
    {
        // Unlike callStateEnd, this starts the coroutine without waiting for isProgressFinish.
        if (LocationEntityBase<VSequence>.getInstance())
        {
            LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(callStateEndCoroutine(false));
        }
    }
    public static IEnumerator callStateEndCoroutine(bool isCheckProgressFinish = false)
    {
        // With the check on, this yields once per frame until the VSequence instance reports
        // isProgressFinish or no longer exists.
        while (isCheckProgressFinish && (LocationEntityBase<VSequence>.getInstance() && !LocationEntityBase<VSequence>.getInstance().isProgressFinish))
        {
            yield return true;
        }
        Debug.Log("callStateEndCoroutine step");
        // A follow-up state wins; otherwise the additive LLState_VSequence, if any, is removed,
        // and with neither only an error is logged.
        if (null != getToState())
        {
            Debug.Log("callStateEnd. endofsequence");
            BackGroundFrame.next_state = getToState();
        }
        else
        {
            var seq_state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_VSequence>();
            if (seq_state != null)
            {
                Debug.Log("callStateEnd. RemoveLocation");
                LocationEntityBase<BackGroundFrame>.RemoveLocation(seq_state);
            }
            else
            {
                Debug.LogError("state 遷移先が正しく指定されていません");
            }
        }
    }

    public static bool isFirsttimeSequence(long eventId)
    {
        SaveGameList<VSequenceLog, VSequenceLogSaveJsonData> savelist = SaveGameList<VSequenceLog, VSequenceLogSaveJsonData>.read();
        // True when no log entry has this id with show set; e.g. a log holding {id 1005, show
        // true} makes 1005 false and any other id true.
        if (savelist.list.Where(c => c.id == eventId && c.show).Count() == 0)
        {
            return true;
        }
        return false;
    }
    public void SaveSequence(long eventId)
    {
        SaveGameList<VSequenceLog, VSequenceLogSaveJsonData> savelist = SaveGameList<VSequenceLog, VSequenceLogSaveJsonData>.read();
        // Appends without looking for an existing entry, so a replayed id gets another entry;
        // isFirsttimeSequence needs only one match.
        savelist.list.Add(new VSequenceLog() { id = eventId, show = true });
        SaveGameList<VSequenceLog, VSequenceLogSaveJsonData>.store(savelist);

        Debug.Log("! SaveSequence: {0}", eventId);

    }
    /**
    @brief VSequenceを呼び出す (バナータップ時
    */
    public static void CallVSequenceFromBanner(BannerList banner, GameObject gameObject, Action exec, bool isfirsttimesave = true)
    {
        // The logging delegate is combined into exec before the closures below capture it, so
        // every path that runs exec runs it too.
        exec += delegate
        {
            Debug.LogWarning("<color=#ff0000>VSequenec postaction exec!</color>");
        };

        var target_objects = new List<GameObject>();
        // The Lobby_Home object is added as null when absent; the hide and restore loops skip null
        // entries.
        target_objects.Add(null == LocationEntityBase<Lobby_Home>.getInstance() ? null : LocationEntityBase<Lobby_Home>.getInstance().gameObject);
        target_objects.Add(gameObject);

        var eventId = 0L;
        // Only a numeric Advid above 1000 starts a sequence; e.g. "1005" proceeds, while "500",
        // "abc" or an empty value run exec at once.
        if (!string.IsNullOrEmpty(banner.Advid) && long.TryParse(banner.Advid, out eventId))
        {
            if (eventId > 1000L)
            {
                // Visibility is captured now, before the pre-action hides these bars, so
                // afterState can restore each one to how it was.
                bool fromParameterUserProfile = ParameterUserProfile.instance.gameObject.activeInHierarchy;
                bool fromLobbyFooterController = LobbyFooterController.Instance.gameObject.activeInHierarchy;
                // Hides the targets and sets onBrock on every Attach_UIPanel_Fader below them,
                // inactive ones included, then hides the profile and footer bars.
                var state_preaction = new Action(() =>
                {
                    target_objects.ForEach(g =>
                    {
                        if (g)
                        {
                            g.SetActive(false);
                            g.GetComponentsInChildren<Attach_UIPanel_Fader>(true).ToList().ForEach(gg =>
                            {
                                gg.onBrock = true;
                            });
                        }
                    });
                    ParameterUserProfile.SetVisibilty(false);
                    LobbyFooterController.SetVisibilty(false);
                });

                // Passed as the end callback, so Close runs it: it reactivates the targets, clears
                // onBrock, restores the captured bar visibility and finally calls exec.
                var afterState = new Action(() =>
                {
                    target_objects.ForEach(g =>
                    {
                        if (g)
                        {
                            g.SetActive(true);
                            g.GetComponentsInChildren<Attach_UIPanel_Fader>(true).ToList().ForEach(gg =>
                            {
                                gg.onBrock = false;
                            });
                        }
                    });
                    ParameterUserProfile.SetVisibilty(fromParameterUserProfile);
                    LobbyFooterController.SetVisibilty(fromLobbyFooterController);
                    exec.Invoke();

                });
                var seq_state = new LLState_VSequence(eventId, afterState, isfirsttimesave);
                // When the first-time check cleared the id, nothing is hidden and exec runs
                // directly instead of starting an empty sequence.
                if (seq_state.isEvent)
                {
                    state_preaction();
                    // Started as an additive state with no follow-up state, so the end coroutine
                    // removes it rather than switching states.
                    BackGroundFrame.additive_state = seq_state;
                }
                else
                {

                    exec.Invoke();
                }
            }
            else
            {
                exec.Invoke();
            }
        }
        else
        {
            exec.Invoke();
        }
    }


    /// <summary>
    /// Same flow as CallVSequenceFromBanner, but for a given id, and the target stays active: its
    /// UIPanels are faded to alpha 0, and afterState sets them to 1, not to their earlier alpha.
    /// </summary>
    public static void CallVSequenceWithHidden(long event_id, GameObject gameObject, Action exec, bool isfirsttimesave = true)
    {
        exec += delegate
        {
            Debug.LogWarning("<color=#ff0000>VSequenec postaction exec!</color>");
        };

        var target_objects = new List<GameObject>();
        target_objects.Add(gameObject);

        if (event_id > 1000L)
        {
            bool fromParameterUserProfile = ParameterUserProfile.instance.gameObject.activeInHierarchy;
            bool fromLobbyFooterController = LobbyFooterController.Instance.gameObject.activeInHierarchy;
            var state_preaction = new Action(() =>
            {
                target_objects.ForEach(g =>
                {
                    if (g)
                    {
                        g.GetComponentsInChildren<UIPanel>(true).ToList().ForEach(gg =>
                        {
                            gg.alpha = 0f;
                        });
                        g.GetComponentsInChildren<Attach_UIPanel_Fader>(true).ToList().ForEach(gg =>
                        {
                            gg.onBrock = true;
                        });
                    }
                });
                ParameterUserProfile.SetVisibilty(false);
                LobbyFooterController.SetVisibilty(false);
            });

            var afterState = new Action(() =>
            {
                target_objects.ForEach(g =>
                {
                    if (g)
                    {
                        g.GetComponentsInChildren<Attach_UIPanel_Fader>(true).ToList().ForEach(gg =>
                        {
                            gg.onBrock = false;
                        });
                    }
                });

                if (gameObject)
                {
                    gameObject.GetComponentsInChildren<UIPanel>(true).ToList().ForEach(gg =>
                    {
                        gg.alpha = 1f;
                    });
                }
                ParameterUserProfile.SetVisibilty(fromParameterUserProfile);
                LobbyFooterController.SetVisibilty(fromLobbyFooterController);
                exec.Invoke();

            });
            var seq_state = new LLState_VSequence(event_id, afterState, isfirsttimesave);
            if (seq_state.isEvent)
            {
                state_preaction();
                BackGroundFrame.additive_state = seq_state;
            }
            else
            {

                exec.Invoke();
            }
        }
        else
        {
            exec.Invoke();
        }
    }


    /**
    初期化
    */
    private void Init(object args, Action tocallback = null, ILocationLoaderOnState to = null)
    {
        // Set first so the resume record below can store the follow-up state's type name.
        toState = to;

        // Passing the LLState_LoginCheck type itself selects the first tutorial sequence, which
        // becomes 0 once it has been seen.
        if (typeof(LLState_LoginCheck) == args)
        {
            if(tutorialIds != null && tutorialIds.Length > 0)
            {
                m_EventId = !isFirsttimeSequence(tutorialIds[0]) ? 0 : tutorialIds[0];
            }
            else
            {
                Debug.LogError("tutorialIds is null !");
            }
        }

        else if (args is QuestCheckTelegram)
        {
            var telegram = (QuestCheckTelegram)args;
            m_EventId = VSequence.parseEventIdFromQuest(telegram);
            // During the tutorial the sequence always plays and is logged as a tutorial step such
            // as "ADV1005"; outside it an already seen id becomes 0.
            if(Account.IsTutorial)
            {
                Account.AddTutorialStep("ADV" + m_EventId.ToString());
            }
            else
            if (!isFirsttimeSequence(m_EventId))
            {
                m_EventId = 0;
            }
        }
        else
        {
            // Any other argument must print as a whole number, e.g. 1005L or "1005"; otherwise
            // long.Parse throws.
            m_EventId = long.Parse(args.ToString());
            if (isCheckFirsttime && !isFirsttimeSequence(m_EventId))
            {
                m_EventId = 0;
            }
        }
        Debug.Log("VSequence.Awake ...{0}/ {1}", m_EventId, to);
        // Adds to the logging delegate set by the constructor, so Close runs both.
        endofsequence += tocallback ?? delegate { };
        Debug.Log("save Savedata_VSequence");
        var svf = LocationDefault<BackGroundFrame>.getSaveInstance();
        // The record is written even when the id was zeroed; state is null without a follow-up
        // state, and questtelegram is null unless args was a telegram.
        svf.Store(new Savedata_VSequence { eventid = m_EventId, state = toState == null ? null : toState.GetType().ToString(), questtelegram = args as QuestCheckTelegram});
    }

    private void Resume(Savedata_VSequence save)
    {
        // Goes through int to StateType; a null or unknown stored name makes Enum.Parse throw.
        var s = (StateType)(int)Enum.Parse(typeof(StateType), save.state);
        // This default target stays whenever the switch below does not replace it, including for
        // LLState_Lobby.
        var to = (ILocationLoaderOnState)new LLState_LoginCheck(LLState_LoginCheck.ProcessMode.None);
        switch (s)
        {
            case StateType.LLState_LoginCheck:
                to = new LLState_LoginCheck(LLState_LoginCheck.ProcessMode.AssetBundleWaiting);
                break;
            case StateType.LLState_Lobby_Dungeon:
                callback = delegate { };
                break;

            case StateType.LLState_Quest:
                to = new LLState_Quest(save.questtelegram);
                break;
        }


        toState = to;
        m_EventId = save.eventid;
    }

    /**
    最後に保存した状態
    */
    public static Savedata_VSequence getSavedata()
    {
        return LocationDefault<BackGroundFrame>.getSaveInstance().Read<Savedata_VSequence>();
    }

    /**
    状態終了時に呼び出される
    */
    public override void Close()
    {
        // Runs the end callbacks before logging the id, so a callback that queries
        // isFirsttimeSequence still sees the sequence as unseen.
        endofsequence();
        SaveSequence(m_EventId);
        LocationEntityBase<VSequence_UI>.ClearLocation();
        base.Close();
    }

    /** event nameの取得 */
    public string eventname()
    {
        // Ids at or above VSequence.event_eventid_zone use the event name format and lower ids the
        // regular one; both receive "VSequence" and the id.
        return (m_EventId >= VSequence.event_eventid_zone) ?
            string.Format(VSequence.event_name_format, "VSequence", m_EventId) :
            string.Format(VSequence.name_format, "VSequence", m_EventId);
    }
    /** event fileを開く為のパス */
    public string getEventFileName()
    {
        // The path template takes an empty first argument and the event name second.
        return string.Format(LoaderSetting.apiname[LoaderSetting.pathType.VSequence], string.Empty, eventname());
    }


    /**
    状態開始時に呼び出される。
    */
    public override void Execute()
    {
        // In release-bundle builds the event file must be listed in the VSequence bundle table; if
        // the table is missing or lacks it, the state ends without loading.
        if (LoaderSetting_Method.IS_RELEASE_BUNDLE)
        {
            var isExist = false;
            var bundle = AssetBundleDLFromXML.instance.table(LoaderSetting.bundlename[LoaderSetting.pathType.VSequence]);
            if (null != bundle && bundle.Contains(getEventFileName()))
            {
                isExist = true;
            }

            if (!isExist)
            {
                Debug.Log("file missing skip in eventid ...{0}", m_EventId);
                callStateEnd();
                return;
            }

        }
        // Id 0 means nothing to play, so the state ends straight away.
        if(0 == m_EventId)
        {
            Debug.Log("call LLState_VSequence.callStateEnd @eventid:{0}", m_EventId);
            callStateEnd();
            return;
        }
        // Kept for later: it expects the VSequence instance to exist, copies the eyecatch flags
        // and id onto it, makes a missing config end this state, and registers a Message_jaAdv
        // table under the instance's type name.
        preAction = new Action(() =>
        {
            if (LocationEntityBase<VSequence>.getInstance() == null)
            {
                Debug.LogError("empty vseqence");
                return;
            }
            else
            {
                LocationEntityBase<VSequence>.getInstance().UseEyecatchflag = UseEyecatchflag;
                LocationEntityBase<VSequence>.getInstance().isEyecatch = isEyecatch;
                LocationEntityBase<VSequence>.getInstance().OnMissingConfig += new Action(callStateEnd);
                LocationEntityBase<VSequence>.getInstance().eventid = m_EventId;
            }
            var setTableMessageKey = LocationEntityBase<VSequence>.getInstance().GetType().ToString();
            Messages.setTable(setTableMessageKey, new Message_jaAdv(LocationEntityBase<VSequence>.getInstance()));
        });
        LocationEntityBase<VSequence>.LoadLocation<LoadXmls_VSequencesetting>(callback);
        LoadBase.isLoadingTipsClear();
    }
    public override void OnBackButton()
    {
        APEvent_VSequence_UI.StaticEvent_The_Touch_LogView();
    }

    public static void dialogResumeGame(Savedata_VSequence s)
    {
        // The text needs at least four comma-separated fields: the whole array goes to the dialog,
        // and fields 2 and 3 label the resume and discard buttons.
        var dialod_text = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,
            "LLState_VSequence.dialogResumeGame").Split(',');
        var dic = new Dictionary<DialogController.selector, DialogController.Customize> 
        {
            {
                (DialogController.selector)0, 
                new DialogController.Customize 
                {
                text = dialod_text[2],
                action = delegate
                {
                    DialogController.setActive(false, null);
                    // In the tutorial, the tutorial quest bundles are downloaded before the saved
                    // state is resumed.
                    if (Account.IsTutorial)
                    {
                       var ids = AssetBundleDLFromXML.getAssetOnQuest_Tutorial().Select(c => c.name).ToArray();
                       AssetBundleDLFromXML.LoadFromKeys(ids, delegate
                       {
                           BackGroundFrame.next_state = new LLState_VSequence(s);
                       }, true, true);
                    }
                    else
                    {
                        BackGroundFrame.next_state = new LLState_VSequence(s);
                    }
                } 
                }
            },
            {
                (DialogController.selector)1, 
                new DialogController.Customize
                {
                text = dialod_text[3],
                action = delegate 
                {
                    DialogController.setActive(false, null);
                    // Discarding deletes the resume record, so isSavedata reports false
                    // afterwards.
                    LLState_VSequence.DeleteSaveData();
                } 
                }
            },
        };

        DialogController.setActive(dialod_text, dic, DialogRequestManager.Request.RequestType.message);
    }

}
