/*
 * Pools and plays particle effects by setting name, with one ParticlePooler per effect and a
 * shared table of loaded origin prefabs that poolers fill and read. View looks up the setting and
 * resolves where the effect attaches. It then reuses an idle pooled instance or clones a new one
 * from the origin, and plays it. Every LateUpdate advances each pooler, which also recounts its
 * idle instances, and every cleanup interval a coroutine trims idle instances in proportion to
 * each pooler's idle share. Preparation coroutines wait for the settings to load, then start
 * asynchronous origin loads for chosen groups, and IsLoaded reports when those loads have filled
 * the origin table. A separate lazily created debug log appends lines to a UI label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// パーティクル管理マネージャー
/// </summary>
public class ParticleManager : SingletonByMonoBehaviour<ParticleManager>
{
    /// <summary>
    /// パーティクル全体の格納先
    /// </summary>
    [SerializeField]
    private GameObject _ParticleContainer;
    /// <summary>
    /// パーティクルManager全体の格納先
    /// </summary>
    [SerializeField]
    private GameObject _ParticleOriginContainer;
    /// <summary>
    /// 事前ローカル領域
    /// </summary>
    [SerializeField]
    private List<string> _PreparationGroup;

    /// <summary>
    /// 初めから非同期で読み込んだ場合
    /// </summary>
    private bool _IsAsyscLoading = false;

    /// <summary>
    /// 各パーティクル格納共通格納リスト
    /// </summary>
    [SerializeField]
    private Dictionary<string, ParticlePooler> _ParticlePoolingList = new Dictionary<string, ParticlePooler>();

    /// <summary>
    /// 各パーティクル格納共通格納リスト
    /// </summary>
    [SerializeField]
    private Dictionary<string, ParticleOriginContainer> _ParticleOriginList = new Dictionary<string, ParticleOriginContainer>();

    /// <summary>
    /// パーティクルインスタンスの最大数
    /// </summary>
    [SerializeField]
    private int _PoolingCount = 50;

    /// <summary>
    /// パーティクルインスタンスの最低除去数
    /// </summary>
    [SerializeField]
    private int _ParticleLowestRemvoeCount = 2;

    /// <summary>
    /// お掃除時刻
    /// </summary>
    private IntervalController _CleanUpIntarval;

    /// <summary>
    /// お掃除時刻時刻
    /// </summary>
    private readonly float PARTICLE_CLEANUP_INTARVAL = 5;

    /// <summary>
    /// Total instances across all poolers, recomputed at the start of each cleanup pass and lowered
    /// as that pass removes instances.
    /// </summary>
    [SerializeField]
    private int _ParticleAllCount = 0;
    /// <summary>
    /// Total idle instances across all poolers, taken from each pooler's NotPlayCount, which
    /// UpdateParticle refreshes every LateUpdate.
    /// </summary>
    [SerializeField]
    private int _ParticleAllStopCount = 0;

    /// <summary>
    /// Read from the saved effect_quality in Awake, or 0 when no entry exists. AdaptQualitySetting
    /// removes middle-tagged objects when it is 1 or less and low-tagged objects when it is 2 or
    /// less.
    /// </summary>
    [SerializeField]
    private int _ParticleQuality;

    public ParticleManager()
        : base()
    {

    }

    /// <summary>
    /// パーティクル格納場所
    /// </summary>
    public GameObject ParticleContainer
    {
        get
        {
            return _ParticleContainer;
        }
    }

    /// <summary>
    /// パーティクル格納場所
    /// </summary>
    public GameObject ParticleOriginContainer
    {
        get
        {
            return _ParticleOriginContainer;
        }
    }
    

    /// <summary>
    /// Always true until a preparation pass has started an async load. After that it is false while
    /// any registered origin container still has no origin object, including containers registered
    /// by synchronous loads, since they share the table.
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            if (!_IsAsyscLoading)
            {
                return true;
            }

            foreach(KeyValuePair<string,ParticleOriginContainer> kvp in _ParticleOriginList)
            {
                if(kvp.Value.ParticleOrigin == null)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Static shortcut into the singleton's pooler table, keyed by effect name.
    /// </summary>
    public static Dictionary<string, ParticlePooler> ParticlePoolingList
    {
        get
        {
            return SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList;
        }
    }

    /// <summary>
    /// Static shortcut into the shared origin table; poolers register and read entries here so each
    /// effect name is loaded once and its origin is shared.
    /// </summary>
    public static Dictionary<string, ParticleOriginContainer> ParticleOriginList
    {
        get
        {
            return SingletonByMonoBehaviour<ParticleManager>.Instance._ParticleOriginList;
        }
    }

    /// <summary>
    /// Waits one frame at a time until the settings loader reports loaded. Then, for every setting
    /// whose group is in _PreparationGroup and whose index has no pooler yet, it creates a pooler
    /// and starts an origin-only async load.
    /// </summary>
    private System.Collections.IEnumerator PreparationCoroutine()
    {
        while (ILoadJsonUserDefault<ParticleSetting>.GetInstance() != null && ILoadJsonUserDefault<ParticleSetting>.GetInstance().isLoaded() == false)
        {
            yield return 0;
        }
        foreach (KeyValuePair<string, ParticleSetting> setting in ILoadJsonUserDefault<ParticleSetting>.GetInstance().GetAll())
        {
            if (_PreparationGroup.Contains(setting.Value.GroupName) == false)
            {
                //続けるべし
                continue;
            }

            // Skipping indexes that already have a pooler means a repeated or overlapping
            // preparation does not create a second pooler for the same effect.
            if (_ParticlePoolingList.ContainsKey(setting.Value.index))
            {
                //続けるべし
                continue;
            }

            ParticlePooler pooler = new ParticlePooler(setting.Value, LoaderSetting.effect_asset);

            //先読み Originだけ
            pooler.LoadOnOriginAsysc();

            _ParticlePoolingList.Add(setting.Value.index, pooler);
            // Marks that async loads exist, which switches IsLoaded from always true to checking
            // every origin container.
            _IsAsyscLoading = true;
        }
    }

    /// <summary>
    /// Same as the group-list version, but it only takes settings whose GroupName equals groupName
    /// and ignores _PreparationGroup.
    /// </summary>
    private System.Collections.IEnumerator PreparationCoroutine(string groupName)
    {
        while (ILoadJsonUserDefault<ParticleSetting>.GetInstance() != null && ILoadJsonUserDefault<ParticleSetting>.GetInstance().isLoaded() == false)
        {
            yield return 0;
        }
        System.Collections.Generic.IEnumerator<KeyValuePair<string, ParticleSetting>> settingEnum = ILoadJsonUserDefault<ParticleSetting>.GetInstance().GetAll().Where(s => s.Value.GroupName == groupName).GetEnumerator();
        while(settingEnum.MoveNext())
        {
            ParticleSetting setting = settingEnum.Current.Value;
            if (_ParticlePoolingList.ContainsKey(setting.index))
            {
                //続けるべし
                continue;
            }

            ParticlePooler pooler = new ParticlePooler(setting, LoaderSetting.effect_asset);

            //先読み　Originだけ
            pooler.LoadOnOriginAsysc();

            _ParticlePoolingList.Add(setting.index, pooler);
            _IsAsyscLoading = true;
        }
        // The enumerator is driven by hand with MoveNext, so it is disposed by hand once the loop
        // ends.
        settingEnum.Dispose();
    }

    /// <summary>
    /// 再生していないパーティクルを間引く
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator ParticleCleanUp()
    {
        // Totals are rebuilt from the per-pooler counts that UpdateParticle refreshed during the
        // last LateUpdate.
        _ParticleAllCount = 0;
        _ParticleAllStopCount = 0;

        foreach(KeyValuePair<string,ParticlePooler> kvp in _ParticlePoolingList)
        {
            _ParticleAllCount += kvp.Value.Count;
            _ParticleAllStopCount += kvp.Value.NotPlayCount;
        }

        if(_ParticleAllCount != 0)
        {
            // The number to remove is the excess over _PoolingCount, capped at the number of idle
            // instances. For example, 70 total with a limit of 50 and 12 idle gives min(20, 12) =
            // 12; 40 total gives a negative value, and nothing is removed.
            int removecount = _ParticleAllCount - _PoolingCount;
            removecount = removecount <= _ParticleAllStopCount ? removecount : _ParticleAllStopCount;

            // Snapshots taken before removal: beforecount feeds the log line, and beforestopcount
            // is the idle total not yet visited, which each pooler's share is measured against.
            int beforecount = _ParticleAllCount;
            int beforestopcount = _ParticleAllStopCount;
            if(removecount > 0)
            {
                //NOTE: なぜ配列なのかわからず
                ParticlePooler[] array = _ParticlePoolingList.Values.ToArray();
                for (int i = 0; i < array.Length; ++i)
                {
                    ParticlePooler pooler = array[i];
                    if(removecount == 0 || beforestopcount == 0)
                    {
                        break;
                    }

                    int nopplay = pooler.NotPlayCount;
                    if(nopplay == 0)
                    {
                        continue;
                    }

                    //完全均一ではないが・・・
                    float rate = (float)nopplay / beforestopcount;
                    int remove = (int)(removecount * rate);
                    // A share is raised to at least _ParticleLowestRemvoeCount (default 2), so
                    // even a pooler with a tiny fraction is asked to drop that many idle
                    // instances.
                    remove = remove >= _ParticleLowestRemvoeCount ? remove : _ParticleLowestRemvoeCount;
                    // Clean returns how many of the requested removals it could not make.
                    // Subtracting that from remove leaves the number actually removed, which then
                    // lowers the running totals and the amount still to remove.
                    int result = pooler.Clean(remove);
                    beforestopcount -= nopplay;
                    remove -= result;

                    //後ワンチップ
                    _ParticleAllStopCount -= remove;
                    _ParticleAllCount -= remove;
                    removecount -= remove;
                    // Yields after each pooler that had idle instances, so destruction is spread
                    // over frames, one pooler per frame.
                    yield return 0;
                }

                // Logs how many instances were removed and the percentage of remaining instances
                // that are not idle, both computed from the updated totals.
                Debug.Log(StringExtension.Replacement("Particle CleanUp Count:{0} Occupancy:{1}%",
                    (beforecount - _ParticleAllCount - removecount),
                    (1 - (float)_ParticleAllStopCount / _ParticleAllCount) * 100));
            }
        }

        yield break;
    }

    /// <summary>
    /// パーティクル再生
    /// </summary>
    /// <param name="target">パーティクル再生するゲームオブジェクト</param>
    /// <param name="particleName">再生するパーティクル名</param>
    /// <param name="offsetPosition">Positionオフセット</param>
    /// <param name="offsetRotation">Rotationオフセット</param>
    /// <returns>再生が行われるならパーティクル。エラーなどの理由でnullもある</returns>
    public static ParticleController View(GameObject target, string particleName, Vector3 offsetPosition, Vector3 offsetRotation)
    {
        // Names with no setting return null before any pooler or object is created.
        if (ILoadJsonUserDefault<ParticleSetting>.GetInstance().Contains(particleName) == false)
        {
            return null;
        }

        ParticleSetting setting = ILoadJsonUserDefault<ParticleSetting>.GetInstance().Get(particleName);

        GameObject view = target;
        if (view != null)
        {
            // When the setting names a joint and the target is not already that joint, playback
            // attaches to the joint that ModelJointCashier finds under the target.
            if (StringExtension.IsNullOrEmpty(setting.jointName) == false)
            {
                if (view.name != setting.jointName)
                {
                    view = ModelJointCashier.GetJoint(view, setting.jointName);
                }
            }
        }
        else
        {
            // Without a target, the effect plays under the manager's shared Effect container.
            view = SingletonByMonoBehaviour<ParticleManager>.Instance._ParticleContainer;
        }

        // If the joint lookup returns nothing, playback falls back to the target itself.
        if (view == null)
        {
            view = target;
        }

        // A pooler created here has no origin yet; CloningParticle loads it synchronously when the
        // first instance is needed.
        if (!SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList.ContainsKey(particleName))
        {
            SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList.Add(particleName,
                new ParticlePooler(setting, LoaderSetting.effect_asset));
        }

        ParticlePooler pooler = SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList[particleName];
        // Reuses the first pooled instance that is not playing; only when none exists is a new
        // clone made, and it is added to the pool.
        ParticleController particle = pooler.GetPlayableParticle();
        if (particle == null)
        {
            //未登録の場合はクローンからパーティクルを呼び出す
            particle = pooler.CloningParticle();
            particle.ParticleSetting = setting;
        }

        if (particle.RootSystem != null)
        {
            // Clearing the root system and its children first drops particles left over from the
            // instance's previous use.
            particle.RootSystem.Clear(true);
        }

        particle.gameObject.SetActive(true);

        particle.PlayParticle(view, offsetPosition, offsetRotation);
        return particle;
    }

    public static ParticleController View(GameObject target, string particleName, Vector3 offsetPosition)
    {
        // The shorter overloads default the missing offsets to Vector3.zero.
        return View(target, particleName, offsetPosition, Vector3.zero);
    }

    public static ParticleController View(GameObject target, string particleName)
    {
        return View(target, particleName, Vector3.zero, Vector3.zero);
    }

    public static void Hide(string particleName)
    {
        // Names that never had a pooler are ignored. Otherwise the pooler stops its playing,
        // active instances without destroying them.
        if (!SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList.ContainsKey(particleName))
        {
            return;
        }
        ParticlePooler particle = SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList[particleName];
        particle.StopAll();
    }

    /// <summary>
    /// パーティクルをすべて終了する
    /// </summary>
    public static void CleanAll()
    {
        // Returning here when no singleton exists means calls made at that point do nothing, and
        // the Instance getter is not reached.
        if (!ParticleManager.HasInstance())
        {
            return;
        }
        foreach (KeyValuePair<string, ParticlePooler> kvp in SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList)
        {
            kvp.Value.CleanAll();
        }
    }

    public static void CleanAll(Func<ParticlePooler, bool> deleted)
    {
        if (!ParticleManager.HasInstance())
        {
            return;
        }
        foreach (KeyValuePair<string, ParticlePooler> kvp in SingletonByMonoBehaviour<ParticleManager>.Instance._ParticlePoolingList)
        {
            // Only poolers for which the predicate returns true are cleaned; the others keep their
            // instances.
            if (deleted.Invoke(kvp.Value))
            {
                kvp.Value.CleanAll();
            }
        }
    }

    /// <summary>
    /// A new group only matters to later calls of Preparation() without arguments; duplicate names
    /// are ignored.
    /// </summary>
    public void AddPreparationGroup(string groupName)
    {
        if(_PreparationGroup.Contains(groupName))
        {
            return;
        }
        _PreparationGroup.Add(groupName);
    }

    public void Preparation()
    {
        //先読みコルーチン
        StartCoroutine(this.PreparationCoroutine());
    }

    public void Preparation(string groupName)
    {
        //先読みコルーチン
        StartCoroutine(this.PreparationCoroutine(groupName));
    }

    /// <summary>
    /// Removes child objects tagged as middle or low quality from an origin according to
    /// _ParticleQuality. For example, quality 2 keeps middle-tagged objects but removes low-tagged
    /// ones, quality 3 keeps both, and 0 or 1 removes both.
    /// </summary>
    public void AdaptQualitySetting(GameObject particleOrigin)
    {
        if(particleOrigin == null)
        {
            return;
        }

        ParticleSystem[] partices = particleOrigin.GetComponentsInChildren<ParticleSystem>();
        // Matching objects are collected during the scan and destroyed in a separate pass after
        // it.
        List<GameObject> removelist = new List<GameObject>();

        foreach (ParticleSystem currentParticle in partices)
        {
            //イヤな型チェック
            if(currentParticle == null)
            {
                continue;
            }

            if(currentParticle.gameObject.tag == Define._tag_Effect_Middle)
            {
                if(_ParticleQuality <= 1)
                {
                    removelist.Add(currentParticle.gameObject);
                }
                continue;
            }

            if (currentParticle.gameObject.tag == Define._tag_Effect_Low)
            {
                if (_ParticleQuality <= 2)
                {
                    removelist.Add(currentParticle.gameObject);
                }
                continue;
            }
        }

        //実際の削除 消すのは子供
        foreach (GameObject gameObject in removelist)
        {
            // The origin root itself is never removed, even when it carries one of the tags.
            if(gameObject == particleOrigin)
            {
                continue;
            }
            if(gameObject == null)
            {
                continue;
            }
            gameObject.gameObject.RemoveSelfImmediate();
        }

        //お片つけ
        removelist.Clear();
    }

    /// <summary>
    /// パーティクルが使用している素材一覧を返す
    /// </summary>
    /// <param name="particleName">パーティクル名</param>
    /// <returns>素材一覧</returns>
    public List<Material> GetMaterialOfParticle(string particleName, string rootName = null)
    {
        // Returns null and logs an error in three cases: while any prepared load is pending, when
        // the name has no origin entry, or when that entry's origin object is still missing.
        if (!this.IsLoaded)
        {
            Debug.LogError("Loading has not been completed ParticleManager"); 
            return null;
        }
        if (!_ParticleOriginList.ContainsKey(particleName))
        {
            Debug.LogError(StringExtension.Replacement("Not Find Particle. Name:{0}", particleName));
            return null;
        }
        ParticleOriginContainer origin = _ParticleOriginList[particleName];

        if(origin == null || origin.ParticleOrigin == null)
        {
            Debug.LogError(StringExtension.Replacement("Is Loading or Load Error Particle. Name:{0}", particleName));
            return null;
        }
        GameObject objs = null;

        // With a rootName, only renderers under the deepest object of that name are read. If
        // FindDeepest finds nothing, null is returned without a log.
        if(StringExtension.IsNullOrEmpty(rootName) == false)
        {
            objs = origin.ParticleOrigin.FindDeepest(rootName);
        }
        else
        {
            objs = origin.ParticleOrigin;
        }

        if(objs == null)
        {
            return null;
        }
        // Passing true includes inactive children, which matters because origins are kept inactive
        // after loading.
        Renderer[] renderers = objs.GetComponentsInChildren<Renderer>(true);
        if(renderers == null || renderers.Length == 0)
        {
            Debug.LogError("Not Find Material used of Particle");
            return null;
        }

        // Returns the shared material assets rather than per-renderer copies, and drops renderers
        // that have no material.
        return renderers.Select(r => r.sharedMaterial).Where(r => r != null).ToList();
    }

    /// <summary>
    /// True only when IsLoaded holds and the name has an entry in the origin table; whether that
    /// entry's origin object is set is not checked.
    /// </summary>
    public bool CheckLoadedParticle(string particleName)
    {
        if (!this.IsLoaded)
        {
            return false;
        }
        if (!_ParticleOriginList.ContainsKey(particleName))
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Returns false when no pooler exists for the name. With isPlaying true every instance is
    /// removed; otherwise only instances that are not playing are removed.
    /// </summary>
    public bool ParticleCleanUp(string particleName, bool isPlaying)
    {
        if (!_ParticlePoolingList.ContainsKey(particleName))
        {
            return false;
        }

        ParticlePooler pooler = _ParticlePoolingList[particleName];
        if (isPlaying)
        {
            pooler.CleanAll();
        }
        else
        {
            pooler.CleanNotPlaying();
        }

        return true;
    }

    protected override void Awake()
    {
        base.Awake();

        // Builds the hierarchy manager, then Effect, then Origin. Async-loaded origins are
        // parented under Origin, and View plays under Effect when it has no target.
        _ParticleContainer = new GameObject("Effect");
        _ParticleOriginContainer = new GameObject("Origin");
        _PreparationGroup = new List<string>();

        _ParticleContainer.SetParent(this.gameObject, false);
        _ParticleOriginContainer.SetParent(_ParticleContainer, false);
        _ParticleContainer.SetLayerRecursively("Layer3D");
        // 更新間隔設定
        _CleanUpIntarval = new IntervalController();
        // Cleanup becomes due every 5 seconds, as LateUpdate checks below.
        _CleanUpIntarval.Interval = PARTICLE_CLEANUP_INTARVAL;

        //ユーザ設定読み込み
        SaveGame saveGame = LocationDefault<BackGroundFrame>.getSaveInstance();
        Savedata_OtherSettings readItem = saveGame.Read<Savedata_OtherSettings>();
        // Quality falls back to 0 when the save data has no settings entry.
        if(readItem == null)
        {
            //初めての場合やセーブデータに自身のデータがない場合デフォルトは高級
            _ParticleQuality = 0;
        }
        else
        {
            _ParticleQuality = readItem.effect_quality;
        }
    }

    private void LateUpdate()
    {
        // Every pooler is updated each frame, which runs PlayUpdate on its active instances and
        // refreshes the idle count that the cleanup pass reads.
        foreach (string particleName in _ParticlePoolingList.Keys)
        {
            _ParticlePoolingList[particleName].UpdateParticle();
        }

        // When the interval timer reports that cleanup is due, a new cleanup coroutine is started.
        if (_CleanUpIntarval.UpdateTime(true))
        {
            StopCoroutine(this.ParticleCleanUp());
            StartCoroutine(this.ParticleCleanUp());
        }
    }
}

//============PoolingList
[Serializable]
public class ParticleOriginContainer
{
    /// <summary>
    /// Null while its effect's load is still running; IsLoaded and waiting poolers poll until it is
    /// set.
    /// </summary>
    public GameObject ParticleOrigin;
}

//============PoolingList
/// <summary>
/// 実際にパーティクルインスタンスを再生管理するクラス
/// </summary>
[Serializable]
public class ParticlePooler : IDisposable
{
    /// <summary>
    /// パーティクルインスタンス格納リスト
    /// </summary>
    List<ParticleController> _ParticleList = new List<ParticleController>();
    /// <summary>
    /// パーティクル名
    /// </summary>
    private string _ParticleName;
    /// <summary>
    /// バンドル名
    /// </summary>
    private string _BundleName;
    /// <summary>
    /// 生成元となるパーティクル
    /// パーティクル名で、サンドボックスから検索する
    /// </summary>
    private GameObject _ParticleOrigin;

    /// <summary>
    /// すでに破棄したか
    /// </summary>
    private bool _DisposedValue;

    /// <summary>
    /// 非同期読み込みを開始したか
    /// </summary>

    private bool _IsLoadAsysc = false;

    /// <summary>
    /// Set by UpdateLife from the setting's lifeTime, or from the longest child duration when the
    /// setting gives 0.
    /// </summary>
    private float _LifeTime;

    /// <summary>
    /// 現在異座業パーティクル数
    /// </summary>
    [SerializeField]
    private int _NotPlayPlarticleCount;

    /// <summary>
    /// パーティクルの設定
    /// </summary>
    private ParticleSetting _Setting;


    /// <summary>
    /// ロードが完了しているか
    /// </summary>
    private bool _IsLoaded;


    /// <summary>
    /// Nothing is loaded here. The origin arrives later, either from LoadOnOriginAsysc or, on the
    /// first clone, from LoadOnOrigin, using effectName as the asset name inside the given bundle.
    /// </summary>
    public ParticlePooler(ParticleSetting setting, string bundle)
    {
        _Setting = setting;
        _ParticleName = setting.effectName;
        _BundleName = bundle;
    }


    /// <summary>
    /// 生成元となるパーティクル
    /// パーティクル名で、サンドボックスから検索する
    /// </summary>
    public string ParticleName
    {
        get
        {
            return _ParticleName;
        }
    }

    /// <summary>
    /// インスタンス数
    /// </summary>
    public int Count
    {
        get
        {
            return _ParticleList.Count;
        }
    }

    public float LifeTime
    {
        get
        {
            return _LifeTime;
        }
    }

    /// <summary>
    /// パーティクルの設定
    /// </summary>
    public ParticleSetting Setting
    {
        get
        {
            return _Setting;
        }
    }

    /// <summary>
    /// オリジンを生成できているか
    /// </summary>
    public bool HasOrigin
    {
        get
        {
            return _ParticleOrigin != null;
        }
    }

    /// <summary>
    /// 再生していないオブジェクト数
    /// </summary>
    public int NotPlayCount
    {
        get
        {
            return _NotPlayPlarticleCount;
        }
    }

    /// <summary>
    /// Set only when the async load finishes; the synchronous load path never sets it.
    /// </summary>
    public bool IsLoaded
    {
        get
        {
            return _IsLoaded;
        }
    }


    /// <summary>
    /// デストラクタ
    /// </summary>
    ~ParticlePooler()
    {
        // The finalizer passes false, so it only drops references and does not destroy instances
        // or the origin.
        this.Dispose(false);
    }

    /// <summary>
    /// リソース破棄
    /// </summary>
    /// <param name="disposing">破棄か</param>
    protected virtual void Dispose(bool disposing)
    {
        // Runs only once, and later calls do nothing. Only an explicit Dispose call removes the
        // instances and the origin object before the references are cleared.
        if (!_DisposedValue)
        {
            if (disposing)
            {
                this.CleanAll();
                _ParticleOrigin.RemoveSelfImmediate();
            }

            _ParticleOrigin = null;
            // CleanAll and CleanNotPlaying check for this null list and return without doing
            // anything.
            _ParticleList = null;
            _DisposedValue = true;
        }
    }

    /// <summary>
    /// Dispose
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }


    /// <summary>
    /// サンドボックスから取得して準備する
    /// </summary>
    /// <returns>取得できたかどうか</returns>
    bool LoadOnOrigin()
    {
        // Without an effect name or a bundle name, nothing is loaded and _ParticleOrigin is left
        // unchanged.
        if (StringExtension.IsNullOrEmpty(ParticleName) || StringExtension.IsNullOrEmpty(_BundleName))
        {
            return false;
        }

        if (_IsLoadAsysc)
        {
            // While the asynchronous load is running, a temporary origin is loaded synchronously
            // so that cloning can proceed.
            _ParticleOrigin = new FactoryPrefabFromAssetBundle().load<GameObject>(_BundleName, ParticleName);
            if (_ParticleOrigin == null)
            {
                _ParticleOrigin = new GameObject("Not Particle");
            }
            // This temporary origin is not registered in the shared table; when the async
            // coroutine finishes, it removes this object and installs its own result.
            this.UpdateLife();
            _ParticleOrigin.SetActive(false);
            return false;
        }

        // Reuses an origin that another pooler has already registered under this name. An entry
        // whose origin is still null is removed and reloaded synchronously below.
        if (ParticleManager.ParticleOriginList.ContainsKey(ParticleName))
        {
            if (ParticleManager.ParticleOriginList[ParticleName].ParticleOrigin != null)
            {
                _ParticleOrigin = ParticleManager.ParticleOriginList[ParticleName].ParticleOrigin;
                this.UpdateLife();
                return true;
            }

            //　空の登録を削除する
            ParticleManager.ParticleOriginList.Remove(ParticleName);

            Debug.LogError(StringExtension.Replacement("Not Found ParticleOrigin. To ReLoad. Name:{0}", ParticleName));
        }

        // The container is registered before loading. A placeholder object stands in for a missing
        // asset, so the entry always ends up with a non-null origin.
        ParticleOriginContainer container = new ParticleOriginContainer();
        ParticleManager.ParticleOriginList.Add(_ParticleName, container);

        _ParticleOrigin = new FactoryPrefabFromAssetBundle().load<GameObject>(_BundleName, ParticleName);
        if (_ParticleOrigin == null)
        {
            Debug.LogError(StringExtension.Replacement("Not Find Particle. Name:{0} BundleName:{1}", _ParticleName, _BundleName));
            _ParticleOrigin = new GameObject("Not Particle");
        }

        container.ParticleOrigin = _ParticleOrigin;

        this.UpdateLife();

        //通常戻りは同期生成
        //ロードして1フレーム
        _ParticleOrigin.SetActive(false);

        // Returns false after a fresh load and true only when an existing origin was reused;
        // CloningParticle ignores the result.
        return false;
    }

    /// <summary>
    /// 非同期でサンドボックスから取得して準備する
    /// </summary>
    private System.Collections.IEnumerator LoadOnOriginAsyscCoroutine()
    {
        // When another pooler has registered this name, this waits frame by frame for that origin
        // and shares it instead of loading it a second time.
        if (ParticleManager.ParticleOriginList.ContainsKey(ParticleName))
        {
            while (ParticleManager.ParticleOriginList[ParticleName].ParticleOrigin == null)
            {
                yield return null;
            }

            _ParticleOrigin = ParticleManager.ParticleOriginList[ParticleName].ParticleOrigin;
            this.UpdateLife();
            yield break;
        }
        // Registering the empty container first makes IsLoaded report false, and makes other
        // poolers for the same name wait until the load below fills it.
        ParticleOriginContainer container = new ParticleOriginContainer();
        ParticleManager.ParticleOriginList.Add(_ParticleName, container);

        FactoryPrefabFromAssetBundle factory = new FactoryPrefabFromAssetBundle();


        // With this flag set, a clone requested before the load finishes makes LoadOnOrigin load a
        // temporary origin synchronously.
        _IsLoadAsysc = true;
        // The bundle load runs as its own coroutine on the manager, and this coroutine polls its
        // isLoaded flag each frame.
        SingletonByMonoBehaviour<ParticleManager>.Instance.StartCoroutine(factory.loadAsync(_BundleName, _ParticleName));

        while (factory.isLoaded == false)
        {
            yield return 0;
        }
        _IsLoaded = true;

        // A temporary origin made during loading is replaced by the loaded one.
        if (_ParticleOrigin != null)
        {
            _ParticleOrigin.RemoveSelfImmediate();
        }

        // A failed load still leaves a placeholder object, so waiting poolers and IsLoaded stop
        // waiting.
        if (factory.LoadAsyncResult == null)
        {
            Debug.LogError(StringExtension.Replacement("Not Find Particle Resouce. Name:{0}", _ParticleName));
            _ParticleOrigin = new GameObject("Not Particle");
        }
        else
        {
            _ParticleOrigin = factory.LoadAsyncResult;
        }
        container.ParticleOrigin = _ParticleOrigin;

        // Parenting waits until the manager's Origin container exists.
        while (SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleOriginContainer == null)
        {
            yield return 0;
        }

        //ロードして1フレーム
        this.UpdateLife();

        _ParticleOrigin.SetParent(SingletonByMonoBehaviour<ParticleManager>.Instance.ParticleOriginContainer, false);
        // The origin is kept inactive and is used only as the source that clones are made from.
        _ParticleOrigin.SetActive(false);
        yield break;
    }


    /// <summary>
    /// 寿命更新
    /// エフェクトが読み終わっていない状態の時は、子供の最大寿命まで自力計算する
    /// </summary>
    void UpdateLife()
    {
        // A lifeTime of 0 in the setting means the longest duration among the origin's particle
        // systems is used. For example, children lasting 1.5 and 3 seconds give 3.
        _LifeTime = this.Setting.lifeTime;
        if(_LifeTime == 0f)
        {
            _LifeTime = 0;
            foreach(ParticleSystem part in _ParticleOrigin.GetComponentsInChildren<ParticleSystem>())
            {
                if (part.duration > _LifeTime)
                {
                    _LifeTime = part.duration;
                }
            }
        }
    }

    public void LoadOnOriginAsysc()
    {
        // The coroutine runs on the manager because the pooler is not a MonoBehaviour and cannot
        // start coroutines itself.
        SingletonByMonoBehaviour<ParticleManager>.Instance.StartCoroutine(this.LoadOnOriginAsyscCoroutine());
    }

    /// <summary>
    /// 再生できるパーティクルを取得する
    /// 再生できるパーティクルとは：アクティブだが、再生していない、あるいは、オブジェクトがない、などの場合
    /// </summary>
    /// <returns>再生できるパーティクル</returns>
    public ParticleController GetPlayableParticle()
    {
        // Returns null for an empty pool, otherwise the first instance in list order that is not
        // playing. Since clones are appended, earlier clones are reused first.
        if (_ParticleList.Count == 0)
        {
            return null;
        }
        return _ParticleList.Where(particle => !particle.isPlaying).FirstOrDefault();
    }

    /// <summary>
    /// クローニングする
    /// </summary>
    /// <returns>クローニングしたパーティクル</returns>
    public ParticleController CloningParticle()
    {
        if (_ParticleOrigin == null)
        {
            // The origin is loaded synchronously on first use if no load has provided it yet.
            this.LoadOnOrigin();
        }
        // Each clone gets its own container named after the setting index. The controller lives on
        // the container, and the cloned origin is its child, referenced as RootObject.
        GameObject container = new GameObject(Setting.index);

        GameObject obj = FactoryPrefab.Create(_ParticleOrigin, container);
        obj.name = _ParticleName;
        ParticleSystem particleSys = obj.GetComponent<ParticleSystem>();
        ParticleController particle = container.AddComponent<ParticleController>();
        particle.RootObject = obj;

        // RootSystem and Animator are set only when the clone's root has a ParticleSystem, and
        // View clears RootSystem only when it is set.
        if (particleSys != null)
        {
            particle.Animator = particleSys.GetComponentInChildren<Animator>();
            particle.RootSystem = particleSys;
        }
        particle.Pooler = this;

        // New clones join the pool at once, so GetPlayableParticle can reuse them after they stop
        // playing.
        _ParticleList.Add(particle);
        return particle;
    }

    /// <summary>
    /// すべてのパーティクルを停止する
    /// </summary>
    public void StopAll()
    {
        foreach (ParticleController particle in _ParticleList)
        {
            if (particle == null || particle.gameObject == null)
            {
                continue;
            }
            // アクティブでないものを停止しようとしない。
            if (!particle.isPlaying || !particle.gameObject.activeInHierarchy)
            {
                continue;
            }
            particle.Stop(null);
        }
    }

    /// <summary>
    /// すべてのパーティクルをクリーンアップする
    /// クリーンアップは, 終了させたいときに実行する
    /// </summary>
    public void CleanAll()
    {
        if (_ParticleList != null)
        {
            for (int i = 0; i < _ParticleList.Count; i++)
            {
                ParticleController particle = _ParticleList[i];
                if (particle == null || particle.gameObject == null)
                {
                    continue;
                }
                // Playing instances go through RemoveSelf and idle ones through
                // RemoveSelfImmediate. Either way the list is cleared afterwards, so the pool
                // starts empty.
                if (particle.isPlaying)
                {
                    particle.gameObject.RemoveSelf();
                }
                else
                {
                    particle.gameObject.RemoveSelfImmediate();
                }
            }
            _ParticleList.Clear();
        }
    }

    /// <summary>
    /// 再生不可能なオブジェクトを指定数削除する
    /// </summary>
    /// <param name="count">削除する数</param>
    /// <returns>消しきれなかった分</returns>
    public int Clean(int count)
    {
        // Removes up to count entries in list order, either null or missing entries or instances
        // that are neither playing nor active, and keeps the rest. Returns how many of count were
        // not removed; for example, Clean(5) on a pool with 3 removable entries returns 2.
        int deletecount = count;

        //ToArrayは呼び出しグラフ的に、すべてのパーティクルが削除されるタイミングで使用されるので
        //グラフからの呼び出し回数が少なく最適化は考えない
        foreach (ParticleController particle in _ParticleList.ToArray())
        {
            if (deletecount == 0)
            {
                return 0;
            }

            //空
            if (particle == null || particle.gameObject == null)
            {
                _ParticleList.Remove(particle);

                // The idle count is lowered immediately so it matches the shrunken list until the
                // next UpdateParticle recount.
                _NotPlayPlarticleCount--;
                deletecount--;
                continue;
            }

            //再生中でない
            if (!particle.isPlaying && !particle.gameObject.activeSelf)
            {
                _ParticleList.Remove(particle);

                //もはや流れ作業
                particle.gameObject.RemoveSelf();
                _NotPlayPlarticleCount--;
                deletecount--;
                continue;
            }
            continue;

        }

        if (deletecount < 0)
        {
            deletecount = 0;
        }

        return deletecount;
    }

    /// <summary>
    /// 再生不可能なオブジェクトを削除する
    /// </summary>
    public void CleanNotPlaying()
    {
        if (_ParticleList == null)
        {
            return;
        }
        // Walking backwards keeps RemoveAt from shifting the entries that are still to be visited.
        for (int i = _ParticleList.Count - 1; i >= 0; i--)
        {
            ParticleController particle = _ParticleList[i];
            // Entries are dropped from _ParticleList when their objects are removed.
            if (!particle.isPlaying)
            {
                particle.gameObject.RemoveSelfImmediate();
                _ParticleList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// パーティクルを更新する
    /// </summary>
    public void UpdateParticle()
    {
        // Recounts from zero on every call. Null or missing entries, and instances that are not
        // playing or not active in the hierarchy, count as idle; only the rest receive PlayUpdate.
        _NotPlayPlarticleCount = 0;
        for (int i = 0; i < _ParticleList.Count; i++)
        {
            if (_ParticleList[i] == null || _ParticleList[i].gameObject == null)
            {
                _NotPlayPlarticleCount++;
                continue;
            }
            if (!_ParticleList[i].isPlaying || !_ParticleList[i].gameObject.activeInHierarchy)
            {
                _NotPlayPlarticleCount++;
                continue;
            }
            _ParticleList[i].PlayUpdate();
        }
    }
}

/// <summary>
/// A single lazily created log that, once initialize has been given a UILabel, appends every
/// assigned text as a new line.
/// </summary>
public class PlayebleDebugLog
{
    /// <summary>
    /// Unityで表示するときの行数
    /// </summary>
    public int maxLineCount = 100;

    /// <summary>
    /// Unityで表示するときのログ文言一行の横幅
    /// </summary>
    public int lineWidth = Screen.width;


    /// <summary>
    /// Unityで表示するログレイアウト
    /// </summary>
    /// <value>a UILabel is required</value>
    UILabel log
    {
        get;
        set;
    }

    /// <summary>
    /// The accumulated text, null until initialize sets it to empty.
    /// </summary>
    string _logmessage;

    /// <summary>
    /// プライベート
    /// </summary>
    PlayebleDebugLog()
    {
    }

    /// <summary>
    /// Held as object and cast in getInstance. Reset clears it, so the next getInstance builds a
    /// new log that needs initialize again.
    /// </summary>
    private static object instance { get; set; }

    /// <summary>
    /// ログタクストフィールド
    /// </summary>
    /// <value>required log object</value>
    public string text
    {
        get
        {
            return _logmessage;
        }
        // Assignments append rather than replace, each with a leading newline, so the first line
        // after initialize starts with an empty line. Assignments made before initialize are
        // dropped.
        set
        {
            if (log != null)
            {
                _logmessage = _logmessage + "\n" + value;
                log.text = _logmessage;
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="logObject">player debug layview</param>
    public void initialize(GameObject logObject)
    {
        // Uses the first UILabel under the given object and applies the configured width and
        // maximum line count to it.
        log = logObject.GetComponentInChildren<UILabel>();
        log.width = lineWidth;
        log.maxLineCount = maxLineCount;
        _logmessage = string.Empty;
    }


    /// <summary>
    /// クリアメソッド
    /// </summary>
    public void Clear()
    {
        if (log != null)
        {
            // After clearing, the next append concatenates onto null, which C# treats as an empty
            // string.
            _logmessage = null;
            log.text = null;
        }
    }

    /// <summary>
    /// デバッグログのインスタンスを取得
    /// </summary>
    /// <returns>the debug log</returns>
    public static PlayebleDebugLog getInstance()
    {
        if (instance == null)
        {
            instance = new PlayebleDebugLog();
        }

        return (PlayebleDebugLog)instance;
    }

    public static void Reset()
    {
        instance = null;
    }
}
