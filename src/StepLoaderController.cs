/*
 * Loads enemy waves one step at a time under a temporary root object and decides when a step
 * counts as cleared. Wave data comes from setStepLoaderData, or from Attach_WaveRoot when a
 * telegram parameter is present. Next and Prev move the current index, and Reload runs
 * LoadCoroutine, which rebuilds the root and holds BattleTurnController until the quest finishes
 * loading. ToDeath is called for each dying object. It records loop parents, marks trigger
 * conditions, schedules respawns and calls ResetStepLoader once IsClear holds. Awake sets the
 * static instance and OnDestroy clears it, and most static helpers go through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StepLoaderController : MonoBehaviour
{
    /// <summary>
    /// Name of the root object built in Awake when no telegram parameter is set.
    /// </summary>
    public static readonly string STEPLOADER_NAME = ".steploader";
    /// <summary>
    /// The first field of the telegram parameter, re-split on every read.
    /// </summary>
    private string params_anchorname
    {
        get
        {
            return VALVORIAParameter.Parameter.Split(',')[0];
        }
    }
    /// <summary>
    /// The second field, which Attach_WaveRoot parses as the step count. It throws if the parameter
    /// has no comma.
    /// </summary>
    private string params_max_count
    {
        get
        {
            return VALVORIAParameter.Parameter.Split(',')[1];
        }
    }



    public static StepLoaderController instance = null;
    [SerializeField] private bool isVALVORIAStepLoader = false;
    [SerializeField] private bool isOnBootStart;
    [SerializeField] public StepLoaderData dataclass;
    [SerializeField] private GameObject Enemybox;
    [SerializeField] private GameObject tmpRoot;
    [SerializeField] private VALVORIASendMessageTelegram VALVORIAParameter;
    [SerializeField] private UriElement element = new UriElement();
    /// <summary>
    /// Maps each clear-condition id to whether it has been met. GetStepClearConditions fills it
    /// lazily and SetUriElement empties it.
    /// </summary>
    private Dictionary<string, bool> stepClearConditionStatus = new Dictionary<string, bool>();

    [SerializeField] private InitMode current_init_mode;
    /// <summary>
    /// step_in_loop_man values of enemies that have died, each stored once. A looping enemy whose
    /// parent appears here is not respawned.
    /// </summary>
    public List<String> deathloopman = new List<string>();
    /// <summary>
    /// LoadPrefabs registered through setEnemyLimiter. IsClear waits for all of them to finish
    /// processing.
    /// </summary>
    public List<LoadPrefabs> loadprefabs = new List<LoadPrefabs>();

    public enum InitMode
    {
        none,
        useVALVORIAParameter,
        autoIndex
    }

    public StepLoaderData.WaveType getWaveType(int index)
    {
        var xe = UriPrefabs.getConfigure(transform, index);
        if (xe == null) return StepLoaderData.WaveType.Nothing;
        var wavetype = MyXmls.XmlAttributeValue(xe, LoaderSetting.XmlKeys.wavetype.ToString());
        // No configure node gives Nothing, and a missing or empty attribute gives Normal. Any
        // other text must be a WaveType name, or Enum.Parse throws.
        return (string.IsNullOrEmpty(wavetype) ? StepLoaderData.WaveType.Normal : (StepLoaderData.WaveType)Enum.Parse(typeof(StepLoaderData.WaveType), wavetype));
    }
    public bool IsBossWave()
    {
        return getWaveType(dataclass.current).ToString() == StepLoaderData.WaveType.Boss.ToString();
    }

    public string getEffects()
    {
        // Returns null when the current step has no configure node.
        var xe = UriPrefabs.getConfigure(transform, dataclass.current);
        if (xe == null) return null;
        var effects = MyXmls.XmlAttributeValue(xe, LoaderSetting.XmlKeys.effects.ToString());
        return effects;
    }
    public string getRenderindex()
    {
        var xe = UriPrefabs.getConfigure(transform, dataclass.current);
        if (xe == null) return null;
        var effects = MyXmls.XmlAttributeValue(xe, LoaderSetting.XmlKeys.renderindex.ToString());
        return effects;
    }

    public void SetUriElement(UriElement val)
    {
        // Switching elements discards the condition flags and the dead-parent list of the previous
        // step.
        stepClearConditionStatus.Clear();
        deathloopman.Clear();
        element = val;
    }

    public static UriElement GetUriElementHolder(GameObject gameObject)
    {
        // Returns null for a null or destroyed object. A live object without a UriElementHolder
        // throws on the next line.
        if (!gameObject) return null;
        UriElementHolder holder = gameObject.GetComponent<UriElementHolder>();
        return holder.element;
    }

    public static void ToDeath(GameObject gameObject)
    {
        UriElement e = GetUriElementHolder(gameObject);
        if (e != null)
        {
            // Unlike the later checks, this block uses instance without a null test.
            if (!string.IsNullOrEmpty(e.step_in_loop_man))
            {
                if (!instance.deathloopman.Contains(e.step_in_loop_man))
                {
                    instance.deathloopman.Add(e.step_in_loop_man);
                }
                Debug.Log("<color=#ffffff>enemy death shaman : {0} is {1}</color>", e.inventoryId, e.step_in_loop_man);
            }
            if (!string.IsNullOrEmpty(e.step_the_trigger_id))
            {
                CallStepClear(e);
                Debug.Log("<color=#ffffff>enemy death keyman : {0} is {1}</color>", e.inventoryId, e.step_the_trigger_id);
            }
            // Respawn when the element loops and either has no parent or its parent has not died
            // yet. Example: with step_in_loop_parent "A", the enemy keeps coming back until some
            // enemy whose step_in_loop_man is "A" has died.
            if ((e.step_in_loop && string.IsNullOrEmpty(e.step_in_loop_parent)) ||
                (e.step_in_loop && !string.IsNullOrEmpty(e.step_in_loop_parent) && !instance.deathloopman.Contains(e.step_in_loop_parent)))
            {
                Debug.Log("<color=#ffffff>enemy death to reboot time: {0} / c.element.step_id: {1}/ GetStepId: {2} / c.element.decorat: {3}</color>", (float)e.step_in_loop_interval, e.step_id, GetStepId, e.decorat);
                // Scheduled on the Quest instance so the wait continues after the dying object
                // goes away. The callback then checks that the object still exists.
                LocationEntityBase<Quest>.getInstance().StartCoroutine(invokeCustomLoadPrefab(e.step_in_loop_interval, () =>
                {
                    if (!gameObject)
                        return;
                    if (e == null)
                        return;
                    // Skips the respawn if a different step started during the wait.
                    if (e.step_id == GetStepId)
                    {
                        Debug.Log("<color=#ffffff>enemy death to reboot : {0} @ {1}</color>", e.inventoryId, e.decorat);
                        LoadPrefabs.CustomLoadPrefab(gameObject.transform.parent, e);
                    }
                }));
            }
            Debug.Log("IsStepClear ? {0}", instance != null && instance.IsClear(e));
            if (instance != null && instance.IsClear(e))
            {
                ResetStepLoader();
            }
        }
    }

    public static bool isGimmickBroken(GameObject gameObject)
    {
        UriElementHolder holder = gameObject.GetComponent<UriElementHolder>();
        return holder.element.challengequest;
    }

    /// <summary>
    /// Waits until Is_Character_Pause becomes true, then waits the interval, then waits again until
    /// the flag is true before acting. Example: with an interval of 3, act runs at least 3 seconds
    /// after the flag first turns true, and only while it is true.
    /// </summary>
    public static System.Collections.IEnumerator invokeCustomLoadPrefab(float time, Action act)
    {
        while (!APEvent_QuestMainMenu.Is_Character_Pause)
        {
            yield return true;
        }
        yield return new WaitForSeconds(time);
        while (!APEvent_QuestMainMenu.Is_Character_Pause)
        {
            yield return true;
        }
        act();
    }

    public static void CallStepClear(UriElement e)
    {
        // Only ids listed in the current step's condition are marked. Other trigger ids are
        // ignored.
        if (instance != null && instance.isUseStepClearCondition()
        && instance.GetStepClearConditions().ContainsKey(e.step_the_trigger_id))
        {
            instance.GetStepClearConditions()[e.step_the_trigger_id] = true;

        }
    }

    /// <summary>
    /// Returns 0 with no instance, no step or unmet conditions. Returns 1 when every condition is
    /// met. Returns 2 for a step that has no conditions.
    /// </summary>
    public static int IsCheckClear()
    {
        if (instance != null)
        {
            UriElement ue = instance.element;
            if (!string.IsNullOrEmpty(ue.step_id))
            {
                if (instance.isUseStepClearCondition())
                {
                    if (instance.GetStepClearConditions().All(c => c.Value))
                    {
                        return 1;
                    }
                }
                else
                {
                    return 2;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns false only when a step with conditions is running and the element carries a trigger
    /// id for a different step. Elements without step data always pass.
    /// </summary>
    private static bool IsTriggerKeyMan(UriElement e)
    {
        return
            (e == null)
        || (string.IsNullOrEmpty(e.step_id))
        || (string.IsNullOrEmpty(e.step_the_trigger_id))
        || (!instance)
        || (!instance.isUseStepClearCondition())
        || (instance.GetUriElement().step_id == e.step_id);
    }

    /// <summary>
    /// The step is clear when IsCheckClear is positive and the element belongs to the current step.
    /// </summary>
    public static bool IsStepClear(UriElement e)
    {
        if ((instance != null) && (IsCheckClear() > 0) && IsTriggerKeyMan(e))
        {
            return true;
        }
        return false;
    }

    [ContextMenu("checkLoadPrefabs")]
    void checkLoadPrefabs()
    {
        LoadPrefabs[] loaded = transform.GetComponentsInChildren<LoadPrefabs>();
        // Context-menu check that logs whether every child LoadPrefabs is processed and lists
        // their paths.
        Func<bool> isEnemyInitialFinished = () => (loaded == null || loaded.Length <= 0 || loaded.All(c => c.processed));
        Debug.Log("<color=#ffffff>isEnemyInitialFinished? {0}</color>", isEnemyInitialFinished());
        foreach (LoadPrefabs p in loaded)
        {
            Debug.Log("path : {0}", LoadUri.getUriName(p.transform));
        }
    }

    public bool IsClear(UriElement e)
    {
        List<LoadPrefabs> loaded = loadprefabs;
        Func<bool> isEnemyInitialFinished = () => (loaded == null || loaded.Count() <= 0 || loaded.All(c => c.processed));
        Debug.Log("<color=#ffffff>isEnemyInitialFinished? {0}</color>", isEnemyInitialFinished());
        Debug.Log("<color=#ffffff>IsStepClear(e) : {0}</color>", IsStepClear(e));

        // With registered loaders, every one must also be processed. With none, only the step
        // check counts.
        if ((loaded != null) && (loaded.Count() > 0))
        {
            return (isEnemyInitialFinished() && IsStepClear(e));
        }
        return IsStepClear(e);
    }

    [ContextMenu("check stepClearConditionStatus")]
    private void debugview_stepClearConditionStatus()
    {
        Debug.Log("check stepClearConditionStatus...\n" + string.Join("\n", stepClearConditionStatus.Select(c => c.Key + ":" + c.Value).ToArray()));
    }

    private bool isUseStepClearCondition()
    {
        // Reads the element of the static instance, not this object's own field.
        return !string.IsNullOrEmpty(instance.GetUriElement().step_clear_condition);
    }

    public Dictionary<string, bool> GetStepClearConditions()
    {
        // Built only while the map is empty. Example: "a, b" becomes {a:false, b:false}. A
        // repeated id such as "a,a" makes ToDictionary throw.
        if (stepClearConditionStatus.Count == 0 && isUseStepClearCondition())
        {
            stepClearConditionStatus =
                instance.GetUriElement().step_clear_condition.Split(',')
                .Select(c => c.Trim())
                .ToDictionary(c => c, c => false);
        }
        return stepClearConditionStatus;
    }

    public UriElement GetUriElement()
    {
        return element;
    }

    /// <summary>
    /// Null when no controller exists.
    /// </summary>
    public static string GetStepId
    {
        get
        {
            if (instance != null)
            {
                return instance.element.step_id;
            }
            return null;
        }
    }

    public static bool IsStepPlaying
    {
        get
        {
            return instance != null && !string.IsNullOrEmpty(instance.element.step_id);
        }
    }

    /// <summary>
    /// Serializable copy of the step fields of a UriElement, for storage on
    /// StepLoaderElementHolder.
    /// </summary>
    [Serializable]
    public class Element
    {
        public string decorat;
        public string step_id;
        public bool step_in_loop;
        public int step_in_loop_interval;
        public string step_in_loop_parent;
        public string step_in_loop_man;
        public string step_the_trigger_id;
        public int step_load_max;
        public string step_clear_condition;
        public bool challengequest;

        public Element(UriElement val)
        {
            decorat = val.decorat;
            step_id = val.step_id;
            step_in_loop = val.step_in_loop;
            step_in_loop_interval = val.step_in_loop_interval;
            step_in_loop_parent = val.step_in_loop_parent;
            step_in_loop_man = val.step_in_loop_man;
            step_the_trigger_id = val.step_the_trigger_id;
            step_load_max = val.step_load_max;
            step_clear_condition = val.step_clear_condition;
            challengequest = val.challengequest;
        }
    }
    public enum LimiterMode
    {
        none,
        checkLimiter,
        checkStep,
        PlayGuide,
        NotResource
    }

    [Serializable]
    public class CustomLimiterSetting
    {
        public InitMode methodMode;
        public LimiterMode limiterMode;
        public Func<LoadPrefabs, UriElement, bool> method;
        public GameObject broadcastTarget;
    }

    public StepLoaderElementHolder stepLoaderElementHolder;

    public void setEnemyLimiter(LoadPrefabs from, LimiterMode mode, Func<LoadPrefabs, UriElement, bool> method, GameObject target = null)
    {
        // A live LoadPrefabs is appended. A null or destroyed one empties the list instead.
        if (from)
        {
            loadprefabs.Add(from);
        }
        else if (from == null)
        {
            loadprefabs.Clear();
        }

        if (!target)
        {
            target = gameObject;
        }
        // Captures current_init_mode at call time, so a later change of mode does not reach this
        // setting.
        CustomLimiterSetting setting = new CustomLimiterSetting()
        {
            methodMode = current_init_mode,
            limiterMode = mode,
            method = method,
            broadcastTarget = target
        };
        // The setting is stored on a holder on this object, which is added if missing, and pushed
        // to every LoadPrefabs under the target. The target defaults to this object.
        stepLoaderElementHolder = gameObject.GetComponent<StepLoaderElementHolder>();
        if (!stepLoaderElementHolder)
        {
            stepLoaderElementHolder = gameObject.AddComponent<StepLoaderElementHolder>();
        }
        stepLoaderElementHolder.customLimiterSetting = setting;
        foreach (LoadPrefabs p in target.GetComponentsInChildren<LoadPrefabs>())
        {
            p.setCustomLimier(setting);
        }
    }

    /// <summary>
    /// PrincessGuard returns false for any element not decorated "VALVORIAStepLoader". The first
    /// VALVORIAStepLoader element after a reset only sets the flag and returns false. Later ones clear
    /// the progress list and return true.
    /// </summary>
    public void setInitialLimiter()
    {

        Func<UriElement, bool> isVALVORIA = e =>
            {
                if (e.decorat == "VALVORIAStepLoader")
                {
                    return true;
                }
                return false;
            };
        Func<LoadPrefabs, UriElement, bool> PrincessGuard = (LoadPrefabs l, UriElement e) =>
        {
            if (!isVALVORIAStepLoader && isVALVORIA(e))
            {
                Debug.Log("<color=#ffffff>hit VALVORIAStepLoader : {0}</color>", e.step_id);
                isVALVORIAStepLoader = true;
                return false;
            }
            else if (isVALVORIAStepLoader && isVALVORIA(e))
            {
                l.location_component.ProgressList.Clear();
                return true;
            }
            return false;
        };
        // Resets step state before the guard is installed. Passing null on the next line also
        // empties loadprefabs.
        instance.SetUriElement(new UriElement());
        setEnemyLimiter(null, LimiterMode.NotResource, PrincessGuard, null);

    }

    public static void ResetStepLoader()
    {
        if (instance != null)
        {
            // Clearing the flag makes the next VALVORIAStepLoader element count as the first
            // again.
            instance.isVALVORIAStepLoader = false;
            Debug.Log("<color=#ffffff>clear isVALVORIAStepLoader</color>");
            instance.setInitialLimiter();
        }
    }

    public StepLoaderData setStepLoaderData(string keyname = "Enemys")
    {
        int i = 0;
        dataclass = new StepLoaderData();
        // Indices start at 1 because the condition increments i before the first lookup, and the
        // loop stops at the first index with no elements. Example: waves at 1, 2 and 3 give max 3
        // and three entries. No waves leaves max at 0.
        for (UriElements e; (e = UriPrefabs.getUriElements(transform, i += 1)) != null; )
        {
            dataclass.max = i;
            dataclass.elements.Add(e);

            // getエレメントがEnemysのときEnemysの数くらい増えていく プレファブの数くらい増えていく
            dataclass.object_count_total += e.values.Where(c => c.Tag == keyname).Count();
        }
        return dataclass;
    }

    private bool isVALVORIAParameter
    {
        get
        {
            return VALVORIAParameter != null && !string.IsNullOrEmpty(VALVORIAParameter.Parameter);
        }
    }

    /// <summary>
    /// With an VALVORIA parameter, Enemybox and tmpRoot are left for Attach_WaveRoot to set. Otherwise
    /// enemies are built under a child named ".steploader".
    /// </summary>
    private void Awake()
    {
        instance = this;

        // With a parameter, Attach_WaveRoot supplies the box and root later.
        if (isVALVORIAParameter)
        {
            return;
        }
        Enemybox = gameObject;
        tmpRoot = new GameObject(STEPLOADER_NAME);
        tmpRoot.transform.parent = transform;
    }

    private void Start()
    {
        // Keeps data already assigned, for example by Attach_WaveRoot.
        if (dataclass == null)
        {
            setStepLoaderData();
        }

        if (isOnBootStart)
        {
            Next();
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Expects "anchor,max". Example: "wave,5" puts a root named "wave" under the telegram's object
    /// and sets max to 5 with an empty element list. A non-numeric max throws.
    /// </summary>
    private void Attach_WaveRoot(VALVORIASendMessageTelegram args)
    {
        Debug.Log("<color=#ff0000>steploader.Attach_WaveRoot</color>");
        VALVORIAParameter = args;
        Enemybox = args.gameObject;
        tmpRoot = new GameObject(params_anchorname);
        tmpRoot.transform.parent = Enemybox.transform;
        dataclass = new StepLoaderData() { max = int.Parse(params_max_count) };
    }

    public void Prev()
    {
        // At step 0 this logs an error and does not reload.
        if (0 <= dataclass.current - 1)
        {
            dataclass.current--;
            Reload();
        }
        else
        {
            Debug.LogError("min step! {0}/{1}", dataclass.current, dataclass.max);
        }
    }

    public void Next()
    {
        // At max this logs an error but still reloads the same step. Example: max 3 and current 3
        // reloads step 3.
        if (dataclass.max >= dataclass.current + 1)
        {
            dataclass.current++;
        }
        else
        {
            Debug.LogError("max step! {0}/{1}", dataclass.current, dataclass.max);
        }
        dataclass.entry_number = 0;
        Reload();
    }

    public void Reload()
    {
        StartCoroutine(LoadCoroutine());
    }

    IEnumerator LoadCoroutine()
    {
        // Holds the battle turn until the last line releases it.
        BattleTurnController.steploaderWait(true);
        string root_anchor_name = tmpRoot.name;
        // Destroy completes at frame end, so the old root is renamed so it cannot be mistaken for
        // the live root during that frame. The yield below waits for the destruction to finish.
        tmpRoot.name = "_destroy";
        Destroy(tmpRoot);
        yield return true;
        // The new name appends the step to the old one. Example: ".steploader" at step 1 becomes
        // ".steploader@wave:1", and reloading step 2 gives ".steploader@wave:1@wave:2".
        tmpRoot = FactoryPrefab.Initialize(new GameObject(root_anchor_name + "@wave:" + dataclass.current), Enemybox);

        Debug.Log("<color=#ffffff>Load step... {0}/{1} at gameObject.name: {2}</color>", dataclass.current, dataclass.max, isVALVORIAParameter ? VALVORIAParameter.Parameter : "empty");

        if (isVALVORIAParameter)
        {
            current_init_mode = InitMode.useVALVORIAParameter;
            var num = dataclass.current;
            // In parameter mode, one child named by the step number builds its own components.
            // Index mode builds from the root and then re-arms the guard.
            GameObject go = new GameObject(num + "");
            go.transform.parent = tmpRoot.transform;
            LoaderAttatch.CreateAutoComponentObject(go);
        }
        else
        {
            current_init_mode = InitMode.autoIndex;
            LoaderAttatch.CreateAutoComponentObjectFromIndex(tmpRoot, dataclass.current + "");
            ResetStepLoader();
        }
        // Waits for the quest to finish loading before releasing the battle turn.
        while (!LocationEntityBase<Quest>.getInstance().isProgressFinish)
        {
            yield return true;
        }
        BattleTurnController.steploaderWait(false);
    }
}

[Serializable]
public class StepLoaderData
{
    public int max;
    [SerializeField] private int _current;
    public int current
    {
        get
        {
            return _current;
        }
        set
        {
            // Clamps to 0..max. Example: with max 3, setting 5 stores 3 and setting -1 stores 0.
            // Changing max later does not re-clamp the stored value.
            _current = value < 0 ? 0 : value > max ? max : value;
        }
    }

    [SerializeField] public List<UriElements> elements = new List<UriElements>();

    public int object_count(int waveNum)
    {
        // waveNum is 1-based. A value of 0, or one past the list, makes ElementAt throw.
        return elements.ElementAt(waveNum - 1).Count();
    }

    public int object_count_total;
    public int entry_number = 0;
    public enum WaveType { Normal, Boss, Nothing, Other }
    public WaveType waveType;
}
