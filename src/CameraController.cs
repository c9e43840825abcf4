/*
 * Runs camera moves from a queue on the update loop and keeps a registry of camera entities keyed
 * by object name. A telegram names an order, and Stack looks up that order's settings. It clones
 * and optionally mirrors each step, then turns the step into a queue entry that pairs a ready test
 * with an action. Each frame Update looks only at the head entry and runs and removes it once its
 * test passes, so entries run strictly in order, at most one per frame. Every static method goes
 * through the instance set in Awake.
 */
using UnityEngine;
using System;  
using System.Collections.Generic;  
using System.Linq;


public class CameraController : MonoBehaviour  
{  
    /// <summary>
    /// One queued step: func is polled each frame while the entry is at the head, and act runs once
    /// when it returns true.
    /// </summary>
    [Serializable]
    class MyQueue {  
        public string index;  
        public Func<bool> func;  
        public Action act;  
    };  

    private static CameraController instance;
    public static CameraController GetInstance()
    {
        return instance;
    }
    public static void ClearInstance()
    {
        instance = null;
    }
    public object current_camera{ get; set; }
    /// <summary>
    /// Move time of the previously queued step, carried across Stack calls so the next step's delay
    /// covers that move. It is reset to 0 when a stack clears or goes first.
    /// </summary>
    private static float last_camera_movetime = 0;
    public CameraStack current_stacksetting;
    public static bool IsFinish { get { return GetInstance().QueueList.Count == 0; } }
    
    
    private object queuelistHundle = new object();
    [SerializeField]
    private List<MyQueue> QueueList = new List<MyQueue>();
    public Dictionary<object, ICameraEntity> entitys = new Dictionary<object, ICameraEntity>();
    
    void Awake()
    {
        instance = this;
    }
    
    void OnDestroy()
    {
        instance = null;
    }

    void Update()
    {
        lock (queuelistHundle)
        {
            if (QueueList.Count > 0)
            {

                MyQueue que = QueueList.ElementAt(0);
                // A false result leaves the entry at the head and holds back everything queued
                // after it.
                if (que.func())
                {
                    que.act();
                    QueueList.Remove(que);
                }
            }
        }
    }


    /// <summary>  
    /// 設定取ってくるだけ  
    /// </summary>  
    public static CameraStack getCameraSetting(string order)
    {
        // シーケンス的なものを入れているリストから指定の物を引っ張ってくる
        return ISettingGetter<LitJson.JsonData, CameraStack>.GetAll().ContainsKey(order) == false ? null : ISettingGetter<LitJson.JsonData, CameraStack>.GetAll()[order];
    }
    /// <summary>
    /// Writes the telegram's targets onto the stack object from the settings lookup. An unknown
    /// order returns null, which Stack then ignores.
    /// </summary>
    private static CameraStack setCameraSettings(string order, CameraEntity_TargetTelegram targets)
    {
        CameraStack stack = getCameraSetting(order);
        if (stack == null)
        {
            return null;
        }
        stack.targets = targets;

        return stack;
    }  

    //=================================================================
    // Camera entities
    //=================================================================
    /* 現在のキーを基に現在のカメラを返す */
    public static ICameraEntity Get()
    {
        // With no current key, the first key in the dictionary's enumeration becomes the current
        // camera.
        if (GetInstance().current_camera == null)
        {
            foreach (var key in GetInstance().entitys.Keys)
            {
                GetInstance().current_camera = key;
                break;
            }
        }
        return Get(GetInstance().current_camera);
    }

    /* 指定したキーのカメラを返す */
    public static ICameraEntity Get(object key)
    {
        return GetInstance().entitys.ContainsKey(key) == false ? null : GetInstance().entitys[key];
    }

    /* カメラをスタックに入れていく */
    public static void Add(ICameraEntity c)
    {
        // Keys are Unity object names, so a second entity with the same name throws from
        // Dictionary.Add.
        GetInstance().entitys.Add(((UnityEngine.Object)c).name, c);
    }

    public static void Remove(ICameraEntity c)
    {
        // Uses Unity's object truth test, so nothing happens once the controller is destroyed or
        // was never set.
        if (GetInstance())
        {
            GetInstance().entitys.Remove(((UnityEngine.Object)c).name);
        }
    }
    
    //=================================================================
    // Queueの制御
    //=================================================================
    /* シーンを跨ぐ時にはQueClear()でQueueの中を空にしてからシーン遷移する */
    public static void QueClear()
    {
        lock (GetInstance().queuelistHundle)
        {
            Debug.Log("call QueClear");
            GetInstance().QueueList.Clear();
        }
    }


    /* Queueにカメラ2点間を加える */
    public static void AddSomeQueStack(CameraEntity_TargetTelegram telegram)
    {
        Stack(setCameraSettings(telegram.order, telegram));
    }

    // 指定した物を引っ張ってきてQueueに放り込む
    private static void Stack(CameraStack settings)
    {
        if (settings == null)
        {
            return;
        }
        // カメラを保存しておく
        if (GetInstance())
        {
            GetInstance().current_stacksetting = settings;
        }

        var targets = settings.targets;
        int insertAt = 0;
        var clear = settings.targets.clear;
        var addFirst = settings.targets.addFirst;
        if (clear || addFirst)
        {
            last_camera_movetime = 0;
        }
        
        Debug.Log(
            " ----------------- AddSomeQueStack  ----------------- \n{0},  List:{1}, clear:{2} , addFirst:{3}"
            , settings.index, settings.targets.List[CameraEntity_TargetTelegram.tgt.p1], clear , addFirst);

        // Builds one queue entry, where cb, when given, replaces target activation as the entry's
        // action.
        Action<CameraSetting, Action> add2Queue = (s, cb) =>
        {
            Func<bool> v = () => { return true; };
            Action act = (() =>
            {
                if (cb != null)
                {
                    Debug.Log("* execute @ index:{0}", s.index);
                    cb();
                }
                else if (string.IsNullOrEmpty(s.target_index) == false)
                {
                    // Restores the targets captured when this stack was queued, because
                    // settings.targets may have been reassigned before this entry runs.
                    settings.targets = targets;
                    CameraEntity_TargetHolder target = s.getTargetObject(settings);
                    Debug.Log(
                        "* execute @ index:{0}, getTargetObject: {1}, camera_target: {2}, target: {3}, focus: {4} \nTime: {5}"
                        , s.index, target, s.camera_target, target.target, target.focus, Time.time.ToString());
                    CameraController.Get().Activate(target, s);
                }
            });
            // A step with a trigger name is ready as soon as it reaches the head, and its move
            // time still feeds the next step's delay.
            if (string.IsNullOrEmpty(s.camera_trigger) == false)
            {
                last_camera_movetime = (float)s.camera_move_time;
            }
            else
            {
                // The delay is this step's trigger time plus the previous move time, counted down
                // only while the entry is at the head. For example, a previous move of 2 s and a
                // trigger of 0.5 s wait 2.5 s after reaching the front.
                float time = (float)s.camera_trigger_time + last_camera_movetime;
                last_camera_movetime = (float)s.camera_move_time;
                v = () => {
                    time -= Time.deltaTime;
                    return time < 0;
                };
            }
            lock (GetInstance().queuelistHundle)
            {
                MyQueue que = new MyQueue() { index = s.index, func = v, act = act };
                if (addFirst)
                {
                    // With addFirst one stack's entries go ahead of earlier entries, keeping their
                    // own order, the finalize entry last.
                    GetInstance().QueueList.Insert(insertAt++, que);
                }
                else
                {
                    GetInstance().QueueList.Add(que);
                }
            }
        };

        //--[ 終了させたいキューがあるので止める。
        if (clear)
        {
            // Clearing comes before any new entry is added, so this stack's entries are not lost
            // to it.
            QueClear();
            CameraController.Get().Reset();
        }

        CameraSetting result = null;
        CameraSetting settingTmp = null;

        foreach (var s in settings.data)
        {
            // Each step is cloned, so mirroring never alters the stored settings.
            settingTmp = s.Clone();
            if (settings.targets.flipHorizontal)
            {
                Vector3 a = settingTmp.anchor_pos;
                Vector3 ra = settingTmp.rootanchor_pos;
                Vector3 t = settingTmp.target_pos;
                settingTmp.anchor_localPosition = string.Empty;
                settingTmp.rootanchor_localPosition = string.Empty;
                settingTmp.target_localPosition = string.Empty;
                a.x = a.x * -1;
                ra.x = ra.x * -1;
                t.x = t.x * -1;
                settingTmp.anchor_pos = a;
                settingTmp.rootanchor_pos = ra;
                settingTmp.target_pos = t;
            }

            result = settingTmp;
            // Steps without a target index are never queued, so they add no delay and leave the
            // carried move time unchanged.
            if (string.IsNullOrEmpty(s.target_index) == false)
            {
                add2Queue(settingTmp, null);
            }
        }
        if (result == null)
        {
            result = new CameraSetting();
        }
        // The finalize entry comes after all of this stack's steps and runs the telegram callback,
        // which defaults to an empty action.
        add2Queue(new CameraSetting { index = settings.index + ".finalize" }, settings.targets.callback);
    }

    //=================================================================
    // ブラーをかける
    //=================================================================
    /* 汎用、車で移動する時にかける感じのやつ */
    public static void Blar(bool bl)
    {
        // Each call with true adds another BRINENEX_RadialBlur. A call with false removes only one.
        if (bl && DevelopPlayerSettings.instance.isRadialBlur)
        {
            // かける
            BRINENEX_RadialBlur c = ((Component)Get()).gameObject.AddComponent<BRINENEX_RadialBlur>();
            c.setting = DevelopPlayerSettings.instance.cameraBlurSetting;
        }
        else
        {
            // This branch also runs when radial blur is disabled, so Blar(true) then removes one
            // blur instead of adding one.
            BRINENEX_RadialBlur c = ((Component)Get()).gameObject.GetComponent<BRINENEX_RadialBlur>();
            if (c != null)
            {
                Destroy(c);
            }
        }
    }  
}
