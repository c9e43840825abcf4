/*
 * Loads asset bundles described by an XML list. LoadXml attaches a loader that fetches the list.
 * get and setLoader then read its version and cache-key nodes, build one ABundleHundler per
 * matching element and queue them as an IAssetBundleReloadSetting through AddEntry. Each frame,
 * under a lock, Update starts the head of that queue as a coroutine and drops it once it reports
 * isStarted and isLoaded; the ReloadAssetBundleEntiry queue is handled the same way.
 * startLoadCoroutine merges the parsed list into the assets list (read through the cached
 * getAssets dictionary), runs loadProcess for each entry one bundle at a time through isloading,
 * then runs the post-download checks and the setting's callback. The static helpers for unloading,
 * garbage collection, save-history lookups and category filters all work on the single instance
 * registered in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml;
using System.Threading;

/// <summary>
/// アセットバンドルをXMLリストから使用する
/// </summary>
public class AssetBundleDLFromXML : MonoBehaviour {

	/// <summary>
	/// Backing field for IsAutoBootframeJump; it only takes effect on non-touch screens.
	/// </summary>
	[SerializeField] bool _IsAutoBootframeJump;
    /// <summary>
    /// Touch screens always report true whatever the field holds; otherwise it reports the
    /// instance's field, or false when there is no instance. Setting it without an instance does
    /// nothing.
    /// </summary>
    public static bool IsAutoBootframeJump{
        get{
            if (BootFrame.IsTouchScreen) {
                return true;
            }else{
                return instance && instance._IsAutoBootframeJump;
            }
        }
        set{
            if (instance){
                instance._IsAutoBootframeJump = value;
            }
        }
    }

    /// <summary>
    /// True only while an instance exists and its settings queue is empty, meaning no queued
    /// setting is waiting or running.
    /// </summary>
    public static bool IsOnBootIsLoaded{
        get{
            return instance != null && instance.AssetBundleReloadSettings.Count() == 0;
        }
    }
	public bool OnBootIsLoaded = false;
	public bool requestReboot = false;

    /// <summary>
    /// loadProcess enters this lock before running one entry's load and keeps it across that
    /// entry's yields until its finally block.
    /// </summary>
    public static object current_load_hundle = new object();
    /// <summary>
    /// Returns a new empty list when there is no instance, so Add or Clear made through it then
    /// leave no trace.
    /// </summary>
    public static List<ABundleHundler> isloading{
        get{
            if (instance == null) {
                return new List<ABundleHundler>();
            }
            return instance._isloading;
        }
    }
    /// <summary>
    /// loadProcess adds the handler it is loading and clears the list when done; any other
    /// loadProcess waits, a frame at a time, until the list is empty.
    /// </summary>
    [SerializeField] private List<ABundleHundler> _isloading = new List<ABundleHundler>();

    public static object ABundleHundlerLocker= new object();

    /// <summary>
    /// Every read loads the stored history again and keeps it in the cache field. A change to the
    /// returned list persists only after it is assigned back through the setter, as DeleteSaveData
    /// and setToLoadList do.
    /// </summary>
    public SaveGameList<ABSettingFormat, ABSettingSaveJsonData> SaveDataOfAssetBundleHistory {
        get {
            SaveDataOfAssetBundleHistoryCache = SaveGameList<ABSettingFormat, ABSettingSaveJsonData>.read();
            return SaveDataOfAssetBundleHistoryCache;
        }
        set {
            SaveGameList<ABSettingFormat, ABSettingSaveJsonData>.store(value);
        }
    }
    private SaveGameList<ABSettingFormat, ABSettingSaveJsonData> SaveDataOfAssetBundleHistoryCache;

    /// <summary>
    /// Forwards Unity's Caching.ready flag.
    /// </summary>
    public static bool Caching_ready {
        get {
            return Caching.ready;
        }
    }
    [SerializeField] private float _Caching_ready_checktime = 0;
    [SerializeField] private bool _Caching_ready = false;

    /// <summary>
    /// Dereferences the instance without a check, so it needs an instance to exist.
    /// </summary>
    public static bool isNewAssetLoaded{
        get {
            return instance.NewAsset.Count > 0;
        }
    }

    public static void NewAssetLoadedReset(){
        instance.NewAsset.Clear();
    }
    /// <summary>
    /// Filled by the AddList callback that setLoader installs, with handlers that need an update
    /// check and are not opened. setLoader clears it each time it builds a new list.
    /// </summary>
    public List<ABundleHundler> NewAsset = new List<ABundleHundler>();

    [SerializeField] public List<ABundleHundler> active_entries = new List<ABundleHundler>();

    /// <summary>
    /// Set by Awake, so the most recently awakened component wins; Reset sets it back to null.
    /// </summary>
    private static AssetBundleDLFromXML _instance = null;
    public static AssetBundleDLFromXML instance {
        get {
            return _instance;
        }
    }

    public XmlDocument AssetBundleListHub;


	/// <summary>
	/// Set by LoadXml. Count and setLoader cast its data to XmlNode, so LoadXml must have run and
	/// its list must have loaded before those are called.
	/// </summary>
	private ILoadXmlUser loader_instance{
		get;set;
	}
    /// <summary>
    /// Text drawn by OnGUI in the top-right debug panel.
    /// </summary>
    [SerializeField] public string mGUIMessage;
    /// <summary>
    /// loadProcess appends its step logs here and startLoadCoroutine resets it to null; OnGUI draws
    /// it in the top-left panel.
    /// </summary>
    [SerializeField] public string mGUIMessage_MainStep;
	private float progress;
	private float progress_max {
		get {
			return 1.0f;
		}
	}

	/// <summary>
	/// Last setting passed to InitLoadList or startLoadCoroutine.
	/// </summary>
	[SerializeField] IAssetBundleReloadSetting current_setting;

    /// <summary>
    /// Snapshot of the loading dialog's all-download flag, taken by get before each list is
    /// processed.
    /// </summary>
    public static bool isAllDownload = false;

	public bool ifOnetimeToUnload = true;

	/// <summary>
	/// Built by LoadXml. setLoader uses its filename for '*' versions and stores it in save data
	/// when the content-id list is processed.
	/// </summary>
	[SerializeField] private AssetBundleListSetting assetBundleListSetting;
	/// <summary>
	/// Cache key of the last list setLoader went past its early-return check. A later
	/// ListDownloadOnly request with the same key stops early.
	/// </summary>
	[SerializeField] private string lastcachekey;

	/// <summary>
	/// Found or added lazily by Update, then executed once all loading is idle.
	/// </summary>
	[SerializeField] private AssetBundleCacheIOWWW cacheIOWWW;

	/// <summary>
	/// Key passed to LoadBase.isLoading, so that startLoadCoroutine shows and hides the same gauge.
	/// </summary>
	private string loading = "AssetBundleDLFromXML.isToLoadCoroutine";
	/// <summary>
	/// Key for the tips screen that startLoadCoroutine shows for factory-asset loads and hides when
	/// it finishes.
	/// </summary>
	public static string tips_download_key = "startLoadCoroutine.tips_download_key";

	/// <summary>
	/// startLoadCoroutine increments one frame counter per step and yields an extra frame once the
	/// counter exceeds this threshold. With 1, the counter goes 1, 2 and yields on 2, so a frame is
	/// yielded after every second step.
	/// </summary>
	public int ProcessNextframCount = 1;
	/// <summary>
	/// Same kind of threshold, checked right after setAssets. The counter is shared with the entry
	/// loop, so a step that does not yield here carries its count into that loop.
	/// </summary>
	public int setAssetsNextfram = 1;

	/// <summary>
	/// Component types that ClearLoaderHundles destroys on ABundleHundler.caching_root.
	/// </summary>
	private static List<Type> ClearLoaderList = new List<Type>() {
		typeof(LoadAssetBundles_Containts),
		typeof(LoadJsons_GetResourceDownloadSignedUrl),
	};

	/// <summary>
	/// Destroys only this component, not its GameObject, and Unity defers the destruction. Clearing
	/// _instance straight away makes the static accessors fall back to their empty defaults.
	/// </summary>
	public static void Reset(){
        UnityEngine.Object.Destroy (_instance);
        _instance = null;
    }

	/// <summary>
	/// Draws only in debug builds, when Debug_LoadPrefab_Level is above zero and the download
	/// monitor setting is on. Each panel appears only when it has text.
	/// </summary>
	private void OnGUI(){
		if (Debug.isDebugBuild && LoaderSetting.instance.Debug_LoadPrefab_Level > 0) {
			if (!LoaderSetting.instance.USE_ASSETBUNDLE_DOWNLOAD_MONITOR) {
				return;
			}
			if (!String.IsNullOrEmpty (mGUIMessage)) {
				GUILayout.BeginArea (new Rect (Screen.width - 400, 10, 1000, 9999));
				GUILayout.TextArea (mGUIMessage);
				GUILayout.EndArea ();
			}
			if (!String.IsNullOrEmpty (mGUIMessage_MainStep)) {
				GUILayout.BeginArea (new Rect (10, 10, 450, 9999));
				GUILayout.TextArea (mGUIMessage_MainStep);
				GUILayout.EndArea ();
			}
			// Lists every active loader from LoadBaseMonitor, one per line, in a bottom-right
			// panel.
			if (LoadBaseMonitor.getInstance ().loading_monitor.Count > 0) {
				GUILayout.BeginArea (new Rect (Screen.width - 300, Screen.height - 300, 450, 9999));
				GUILayout.TextArea ("isLoading... \n" + string.Join ("\n", LoadBaseMonitor.getInstance ().loading_monitor.Select (c => c.ToString ()).ToArray ()));
				GUILayout.EndArea ();
			}
		}
	}

	/// <summary>
	/// Stopping all coroutines before emptying the queues keeps a running startLoadCoroutine or
	/// ReloadAssetBundle from acting on lists that were just cleared. Every known asset is then
	/// unmarked as a load entry. InitCaching runs whether or not an instance exists.
	/// </summary>
	public static void ClearLoaderHundles(){
		if (instance != null) {
			instance.StopAllCoroutines ();
			instance.AssetBundleReloadSettings.Clear ();
			instance.ReloadAssetBundleEntiry.Clear ();
			isloading.Clear ();
			foreach (var type in ClearLoaderList) {
				foreach (Component component in ABundleHundler.caching_root.gameObject.GetComponents (type)) {
					UnityEngine.Object.Destroy (component);
				}
			}
			foreach (var item in getAssets ()) {
				item.Value.isLoadEntry = false;
			}
		}
		AssetBundleCacheIO.InitCaching ();
	}

	/// <summary>
	/// Returns the existing instance, or adds a new component to the BackGroundFrame object; that
	/// component's Awake then registers it as the instance.
	/// </summary>
	public static AssetBundleDLFromXML getController(Type type){
		return instance ?? LocationEntityBase<BackGroundFrame>.getInstance ().gameObject.AddComponent<AssetBundleDLFromXML> ();
	}

	private void Awake(){
		_instance = this;
	}

	/// <summary>
	/// Chooses the server or the local list path, records it in assetBundleListSetting, and removes
	/// any loader config for that path before attaching a fresh loader of the matching kind.
	/// setListLoaded and setListMissing are handed to the loader before Load starts.
	/// </summary>
	public void LoadXml(bool fromServer, string category, System.Action setListLoaded, System.Action setListMissing){
		LoaderSetting.pathType type = LoaderSetting_Method.isDLFromServer (fromServer, null)
			? LoaderSetting.pathType.AssetBundleList_Of_WWW
			: LoaderSetting.pathType.AssetBundleList_Of_Local;
		string path = LoaderSetting_Method.getApiPath (category, type, null);

		assetBundleListSetting = new AssetBundleListSetting ();
		assetBundleListSetting.filename = path;
		assetBundleListSetting.category = category;
		assetBundleListSetting.type = type;

		LoaderAttatch.RemoveConfig (path);
		Debug.Log ("** fromServer . {0}/ {1}/ {2}/ {3}", fromServer, path, category, type);
		if (LoaderSetting_Method.isDLFromServer (fromServer, null)) {
			loader_instance = LoaderAttatch.setConfig<LoadXmls_AssetBundleList> (path);
		} else {
			loader_instance = LoaderAttatch.setConfig<LoadXmls_AssetBundleList_OfLocal> (path);
		}
		loader_instance.setAction (setListLoaded, setListMissing);
		loader_instance.Load (category);
	}

	/// <summary>
	/// Needs LoadXml to have run first, since loader_instance is only set there.
	/// </summary>
	public bool isLoaded(){
		return loader_instance.isLoaded ();
	}

    /// <summary>
    /// アセットのアンロードのホワイトリスト
    /// に指定したアセット以外を破棄する
    /// </summary>
    /// <param name="dontUnloadkeys">Dont unload keys.</param>
    public static void UnloadWhitelisit(string[] dontUnloadkeys, bool bl = false, bool mustUnload = false){
        // A null or empty whitelist means every asset is unloaded.
        if (dontUnloadkeys == null || dontUnloadkeys.Length == 0) {
            UnloadAll (bl, mustUnload);
            return;
        }
		// Example: with assets A, B and C and a whitelist of B, the unload list is A and C.
		// Whitelist keys that match no asset are ignored.
		if (getAssets ().Count > 0 && dontUnloadkeys.Length > 0){
			string[] unloadlist = (from c in getAssets() where !dontUnloadkeys.Contains(c.Key) select c.Key).ToArray();
			if (unloadlist.Length > 0){
                instance._Unload(unloadlist, bl, mustUnload);
			}
		}
	}

	/// <summary>
	/// Passes every known key through; nothing happens when no assets are registered.
	/// </summary>
	public static void UnloadAll(bool bl = false, bool mustUnlinkBundle = false){
        if (getAssets ().Count > 0) {
			instance._Unload (getAssets ().Select (c=> c.Key).ToArray (), bl, mustUnlinkBundle);
		}
	}

	/// <summary>
	/// Always forces unlinking, unlike UnloadAll and UnloadWhitelisit, whose callers decide.
	/// </summary>
	public static void Unload(string[] keys, bool bl = false){
        instance._Unload (keys, bl, true);
	}

	/// <summary>
	/// Walks every registered asset and acts only on those whose key is in the list and whose
	/// bundle is loaded; keys with no asset are ignored. An entry is unloaded when unlinking is
	/// forced, when the KEEPLINK_NOTUNLOAD setting is off, or when the entry is onetime.
	/// </summary>
	void _Unload(string[] keys, bool bl = false, bool mustUnlinkBundle = false){
		// Evaluated for each entry, so a change to the KEEPLINK_NOTUNLOAD setting takes effect at
		// once.
		Func<bool> MustUnlinkBundle = delegate {
            return mustUnlinkBundle || !LoaderSetting.instance.setting_AssetBundleLoad.KEEPLINK_NOTUNLOAD;
        };

		var assets = getAssets ();
		if (assets.Count > 0) {
			for (int i = 0; i < assets.Count; i++) {
				var key_value = assets.ElementAt (i);
				if (keys.Contains (key_value.Key)) {
					if (key_value.Value != null && key_value.Value.assetbundle != null) {
                        if (MustUnlinkBundle ()
                            || key_value.Value.onetime) {
                            if (UtilityAssetBundleLoading.develop) {
                                Debug.Log ("===================== AssetBundle.Unload : {0} =====================", key_value.Key);
                            }

                            // Marked reloadable before UpdateCache(false, bl) releases the bundle,
                            // so that a later load treats it as needing a reload.
                            key_value.Value.isReloadable = true;
                            key_value.Value.UpdateCache(false, bl);
                        }
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the enumerator on the instance, so an instance must exist.
	/// </summary>
	public static void UnloadAllAndCacheClear(){
		instance.StartCoroutine ( UnloadAllAndCacheClearEnumrator () );
	}
    /// <summary>
    /// Unloads, one frame apart, the clear-list entries, which are those with a loaded bundle that
    /// are onetime or whose KEEPLINK_NOTUNLOAD setting is off, then clears PrefabCollection. The
    /// result object stays local and its isNotOnetimeToUnload stays false, so only entries that are
    /// onetime and already loaded once are unloaded here.
    /// </summary>
    public static IEnumerator UnloadAllAndCacheClearEnumrator() {
        var result = new UnloadAllAndCacheClearResult ();

        result.isReady = true;
        string[] clearlsitst = getAssetOnClearList ();
        if (clearlsitst.Length > 0) {
            foreach (var name in clearlsitst) {
                IfOnetimeIsUnload (name, result);
                yield return true;
            }
        }
        if (PrefabCollection.isInstance) {
            PrefabCollection.getInstance().Clear (false);
        }

        result.isFinish = true;
        yield break;
    }
    /// <summary>
    /// Progress flags for UnloadAllAndCacheClearEnumrator; isNotOnetimeToUnload also lets
    /// IfOnetimeIsUnload unload entries that are not onetime.
    /// </summary>
    public class UnloadAllAndCacheClearResult
    {
        public bool isFinish = false;
        public bool isReady = false;

        public bool isNotOnetimeToUnload = false;
        public bool isClearCacheFinished = false;
        public Dictionary<string, bool> wwwclearlist = new Dictionary<string, bool>();
    }


	/// <summary>
	/// Does nothing for an unknown name or an entry with no loaded bundle.
	/// </summary>
	public static void IfOnetimeIsUnload(string name, UnloadAllAndCacheClearResult result = null){
        // ワンタイムにしていされているものはアンロードする
        var hundle = instance.hundle (name);
        ABundleHundler assetbundle = hundle;
        if (hundle != null && assetbundle.assetbundle) {
            // A onetime bundle is unloaded only after it has been loaded once. Other bundles are
            // unloaded only when the result asks for it.
            if (assetbundle.onetime && assetbundle.isOnetimeLoaded) {
                Unload (new string[] {assetbundle.name}, false);
            } else if (result != null && result.isNotOnetimeToUnload)  {
                Unload (new string[] {assetbundle.name}, false);
            }
        }
	}

    /// <summary>
    /// Waits one frame first. With type 0 it stops there if LoaderSetting.isNotGCollect is set.
    /// Type 1 or higher also waits for pending finalizers and collects a second time.
    /// </summary>
    public static IEnumerator GCCollectAsync(int type = 0){
        yield return true;
        if (type < 1 && LoaderSetting.isNotGCollect) {
            yield break;
        }
        GC.Collect ();
        if (type >= 1) {
            System.GC.WaitForPendingFinalizers ();
            System.GC.Collect ();
        }
        yield return true;
    }
    /// <summary>
    /// Type 2 or higher first calls Resources.UnloadUnusedAssets directly. The GC steps then run
    /// through ThreadAction, and the returned object's isFinish turns true only when the completion
    /// callback fires, so callers poll it.
    /// </summary>
    public static GCCollectResult GCCollect(int type = 0){
        var r = new GCCollectResult();

        if (type >= 2) {
            Resources.UnloadUnusedAssets ();
        }

        var thread = new ThreadAction.ThreadResult(string.Format("GCCollect.{0}", type));
        System.Action<bool> completeAction = delegate(bool s){
            r.isFinish = true;
        };
        ThreadAction.StartCoroutineAsync<bool>(typeof(AssetBundleDLFromXML), GCCollectAsync(type), completeAction, ref thread);

        return r;
    }
    /// <summary>
    /// Same steps as GCCollect, done immediately: the enumerator is drained on the spot, so its
    /// yields do not wait for frames.
    /// </summary>
    public static void GCCollect_DontAsync(int type = 0){
        if (type >= 2) {
            Resources.UnloadUnusedAssets ();
        }
        var a = GCCollectAsync(type);
        do {
        } while (a.MoveNext());;
    }

    /// <summary>
    /// Reports managed memory in bytes, and Profiler.usedHeapSize divided by 1024 × 1024 to give
    /// megabytes.
    /// </summary>
    private static string getHeap(){
        return "totalmemory:" + GC.GetTotalMemory (false) + "(heap:" +  (Profiler.usedHeapSize/1048576) + "MB)";
    }

	public class GCCollectResult{
		public bool isFinish = false;
	}

	/// <summary>
	/// Counts the children named nodename under the node selected for index; a missing index node
	/// throws.
	/// </summary>
	public int Count(string index,string nodename){
		XmlNode node = ((XmlNode)loader_instance.data).SelectSingleNode(LoadUri.getSelectNodeString(index));
		return node.SelectNodes(nodename).Count;
	}

	#region ABundleHundler

	/// <summary>
	/// Returns a new empty list when there is no instance, so additions made through it are lost.
	/// </summary>
	public static List<ReserveStatus> information_reserve_collection{
		get {
			if (instance == null) {
				return new List<ReserveStatus>();
			}
			return instance._reserve_collection;
		}
	}
	[SerializeField] private List<ReserveStatus> _reserve_collection = new List<ReserveStatus>();

	/// <summary>
	/// Linear search by key; the list holds one status per key because the Add method below skips
	/// duplicates.
	/// </summary>
	public static bool information_reserve_collection_ContainsKey(string key){
		foreach (var item in information_reserve_collection){
			if (item.Key == key){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Updates only the first matching key and does nothing for an unknown one. The loading window
	/// is hidden in either case.
	/// </summary>
	public static void information_reserve_collection_Set(string key, bool bl){
		foreach (var item in information_reserve_collection){
			if (item.Key == key){
				item.Value = bl;
				break;
			}
		}
        ABundleHundler.hiddenLoadingWindow ();
	}
	/// <summary>
	/// A key already present keeps its existing value; the new value is ignored.
	/// </summary>
	public static void information_reserve_collection_Add(string key, bool value = false){
		foreach (var item in information_reserve_collection){
			if (item.Key == key){
				return;
			}
		}
		information_reserve_collection.Add (new ReserveStatus { 
			Key = key,
			Value = value,
		});
	}

	/// <summary>
	/// Editor context-menu dump of every reserve status.
	/// </summary>
	[ContextMenu("get_Information_reserve_collection")]
	private void get_Information_reserve_collection(){
		Debug.Log ("information_reserve_collection? {0}",information_reserve_collection.Count);
		foreach (var item in information_reserve_collection){
			Debug.Log ("...{0}/ {1}", item.Key, item.Value);
		}
	}

	/// <summary>
	/// Per-asset flag that turns true once loadProcess has finished that asset;
	/// isFinish_DownloadReserveCollection reads all of them.
	/// </summary>
	[System.Serializable]
	public class ReserveStatus{
		public string Key;
		public bool Value;
	}
	#endregion

    public void @get(System.Action callback, string index, string nodename, IAssetBundleReloadSetting setting){
        // Reading the property reloads the saved history into its cache before the list is
        // processed.
        var pp = SaveDataOfAssetBundleHistory;
		isAllDownload = getIsAllDownload;
        setLoader (callback, index, nodename, setting);
    }

	/// <summary>
	/// False when no loading dialog controller exists.
	/// </summary>
	bool getIsAllDownload {
		get{
			return DialogLoadingController.getInstance () != null && DialogLoadingController.getInstance ().isAllDownload;
		}
	}

    private void setLoader(System.Action callback, string index, string nodename, IAssetBundleReloadSetting setting){

		#region バージョンIDの登録
		// Defaults to the current tick count. A list with no cache-key node therefore gets a new
		// key on each call, and the same-key early return below cannot fire for it.
		LoaderSetting_Method.urltarget_instance.BUNDLE_CACHE_KEY = DateTime.Now.Ticks.ToString();
		XmlNode versionIDNode = ((XmlNode)loader_instance.data).SelectSingleNode(LoadUri.getSelectNodeString(LoaderSetting.assetbundle_content_major_version));
		XmlNode cacheKetNode = ((XmlNode)loader_instance.data).SelectSingleNode(LoadUri.getSelectNodeString(LoaderSetting.assetbundle_content_cache_key));
		if (versionIDNode != null && versionIDNode.SelectNodes(nodename).Count > 0){
			// Takes the first attribute of the first child named nodename, so that child must
			// carry at least one attribute.
			LoaderSetting_Method.urltarget_instance.BUNDLE_MAJOR_VERSION = versionIDNode.SelectSingleNode(nodename).Attributes[0].Value;
			
			if (!String.IsNullOrEmpty(LoaderSetting_Method.urltarget_instance.BUNDLE_MAJOR_VERSION) && LoaderSetting_Method.urltarget_instance.BUNDLE_MAJOR_VERSION.Contains("*")){
				// ファイル名が設定にもとづくなら、そのままファイル名を代用する
				var path = assetBundleListSetting.filename.Replace(".xml", string.Empty);
				LoaderSetting_Method.urltarget_instance.BUNDLE_MAJOR_VERSION = path;
			}
		}
		
		if (cacheKetNode != null && cacheKetNode.SelectNodes(nodename).Count > 0){
			// A cache key given in the list replaces the tick-based default.
			LoaderSetting_Method.urltarget_instance.BUNDLE_CACHE_KEY = cacheKetNode.SelectSingleNode(nodename).Attributes[0].Value;
		}


		// Only ListDownloadOnly requests stop here, and only when the key matches a non-empty
		// previous key. The callback runs at once and nothing is queued.
		if (!String.IsNullOrEmpty(lastcachekey) 
			&& setting.type == IAssetBundleReloadSetting.loadType.ListDownloadOnly 
			&& LoaderSetting_Method.urltarget_instance.BUNDLE_CACHE_KEY == lastcachekey){
			// 指定のバージョンデータリストの場合
			Debug.Log ("<color=#fff000>AssetBundleList check ...same cache key stop: {0} , {1}, {2}</color>", index, lastcachekey, setting.type);
			// cache keyがかわっていない
			callback ();
			return;
		}
		// Recorded before the save and the reboot check, so even a call that stops at the reboot
		// dialog counts as seen for the next same-key check.
		lastcachekey = LoaderSetting_Method.urltarget_instance.BUNDLE_CACHE_KEY;
		AssetBundleListSetting assetBundleListSettingCache = null;
		// リストのセーブ
		if (index == LoaderSetting.assetbundle_content_id){
			assetBundleListSetting.BUNDLE_MAJOR_VERSION = LoaderSetting_Method.urltarget_instance.BUNDLE_MAJOR_VERSION;
			assetBundleListSetting.BUNDLE_CACHE_KEY = LoaderSetting_Method.urltarget_instance.BUNDLE_CACHE_KEY;
			assetBundleListSetting.index = index;
			
			assetBundleListSettingCache = LocationDefault<BackGroundFrame>.getSaveInstance ().Read<AssetBundleListSetting> ();
			if (assetBundleListSettingCache == null || assetBundleListSettingCache.isUpdateble(assetBundleListSetting)){
				assetBundleListSetting.saved = true;
				LocationDefault<BackGroundFrame>.getSaveInstance ().Store<AssetBundleListSetting> (assetBundleListSetting);
			}
		}

		// Requires an earlier saved setting, a save made by this call, and a version ending in
		// ".reboot", for example "2.reboot". The reboot dialog then takes over and the callback is
		// never called.
		if (assetBundleListSettingCache != null 
			&& assetBundleListSetting.saved 
			&& !String.IsNullOrEmpty(assetBundleListSetting.BUNDLE_MAJOR_VERSION) && assetBundleListSetting.BUNDLE_MAJOR_VERSION.EndsWith(".reboot")){
			// base version更新なら一旦アプリを再起動させる
            checkDownloadMajorVersion();
            return;
		}
		#endregion



        // If the index node is missing or has no nodename children, the callback runs at once and
        // no setting is queued.
        var pp = ((XmlNode)loader_instance.data).SelectSingleNode(LoadUri.getSelectNodeString(index));
        if (pp == null){
			callback ();
            Debug.LogWarning("pp is null\n{0},  {1}", index, LoadUri.getSelectNodeString(index));
            return;
        }
        if (pp.SelectNodes(nodename).Count < 1){
			callback ();
            Debug.LogWarning("pp.SelectNodes is null");
            return;
        }
        var para = new Dictionary<string, ABundleHundler>();

		foreach (XmlElement item in  pp.SelectNodes(nodename)){
            ABundleHundler hund = new ABundleHundler();
            // Builds one handler per element. CheckABundleHundler may then overwrite the preload
            // entry with its saved data. Two elements with the same name make para.Add throw.
            var a = hund.Set (item, index);
            // パラメーターを先にセットしておく
            CheckABundleHundler(setting, ref a);
            para.Add(a.name, a);
        }

        Debug.Log("entries? {0}", para.Count);


        // ロードが完了した課のプロパーティはセーブにあり、preloadリストのものである
        // ロード済みの場合はリストにアペンドさせないようにして、ロードのリストに追加しない
        // itemname_preload_asset はセーブ情報がないと、リストアペンドされてしまう
        // itemname_preload_asset　がロードされていないと、Resource_system.prefabのロードがされない
        // 
        // load from cache (preload)
        // load from server (preload)
        setting.fromxml = para.Select(c=>c.Value).ToList();
        // Names already in entries are skipped, and only handlers that pass isEntrieSafe are
        // added.
        foreach (var item in para) {
            if (setting.entries.ContainsKey(item.Key)) {
                continue;
            }
            item.Value.SetSetting(setting);

			if (item.Value.isEntrieSafe()) {
				Debug.Log ("....isEntrieSafe   add entries? {0}", item.Key);
				setting.entries.Add (item.Key, item.Value);
			}
        }

        // リロードされたらリストに追加する
        NewAssetLoadedReset();
        // Called by InitLoadList for each entry it prepares. It adds a handler to NewAsset once,
        // and only if it needs an update check and is not marked to open its bundle.
        setting.AddList = new Action<ABundleHundler, AddDownloadType>((ss, tp) => {
            // リロードされたらリストに追加する
            if (ss.isUpdateCheck() && NewAsset.Contains(ss) == false && ss.isOpenAssetBundle == false) {
                Debug.Log("AddList & !isOpenAssetBundle : {0}", ss.name);
                NewAsset.Add(ss);
            }
        }
        );


        setting.callback = callback;
        setting.isReady = true;
        // The queued setting is picked up by Update, and the callback runs at the end of
        // startLoadCoroutine.
        AddEntry(setting);
    }

    /// <summary>
    /// Name of the preload bundle, taken from the filename settings.
    /// </summary>
    private static string preload {
        get {
            return LoaderSetting.instance.setting_AssetBundleFilename.preload_asset;
        }
    }

    public static ABSettingFormat GetSaveDataPreload(){
        return GetSaveData (preload);
    }

    /// <summary>
    /// Returns the first saved record with that name, or null when there is no instance or no
    /// match. Each call reads storage again.
    /// </summary>
    public static ABSettingFormat GetSaveData(string name){
        if (!instance) {
            return null;
        }

        var savedatas = instance.SaveDataOfAssetBundleHistory;
        if (savedatas != null && savedatas.list.Where(c=> c.name == name).Count() > 0){
            foreach (var item in savedatas.list.Where(c=> c.name == name)) {
                return item;
            }
        }
        return null;
    }

    public static void DeleteSaveDataPreload(){
        DeleteSaveData (preload);
    }
    /// <summary>
    /// Removes saved records with that name and writes the list back. Does nothing without an
    /// instance.
    /// </summary>
    public static void DeleteSaveData(string name){
        if (!instance) {
            return;
        }
        
        var savedatas = instance.SaveDataOfAssetBundleHistory;
        if (savedatas != null) {
            for (int i = 0; i < savedatas.list.Count(); i++) {
                var v = savedatas.list.ElementAt (i);
                if (v.name == name) {
                    savedatas.list.RemoveAt (i);
                }
            }
            instance.SaveDataOfAssetBundleHistory = savedatas;
        }
    }

    /// <summary>
    /// キャッシュからアセットバンドルを読み込むことのできるセーブデータであるか
    /// 指定情報のアセットバンドルがキャッシュからロード可能であるかチェック
    /// </summary>
    /// <returns><c>true</c>, if a bundle hundler was checked, <c>false</c> otherwise.</returns>
    /// <param name="item">Item.</param>
    static bool CheckABundleHundler(
        IAssetBundleReloadSetting setting,
        ref ABundleHundler item
    ){


        // preloadのxmlのセーブ情報が利用可能ならば前回の情報にセットしなおす
        if (item.name == preload){

            // Only the preload entry is checked; every other item returns false unchanged. The
            // saved history is read once here, and the local lookup below searches that copy.
            var savedatas = instance.SaveDataOfAssetBundleHistory;

            Func<string, ABSettingFormat> GetSaveData = (target_name) => {
                if (savedatas != null && savedatas.list.Where(c=> c.name == target_name).Count() > 0){
                    foreach (var item_save in savedatas.list.Where(c=> c.name == target_name)) {
                        return item_save;
                    }
                }
                return null;
            };

            var savedata = GetSaveData (preload);



            // A server load only logs; the item keeps its XML values.
            if (setting.fromServer) {
                Debug.Log ("<color=#ffffff>1. load from server cache \n@{0} ver.{1}/ ver.{2}/ item.version:{3} / item.contains_version:{4}</color>", preload, savedata == null ? "empty":savedata.version.ToString(), savedata == null ? "empty":savedata.contains_version.ToString(), item.version, item.contains_version);
            } else {
                if (savedata != null){
                    Debug.LogWarning("save preload: \nsave.clientVersion: {0}, \nsave.data: {1}, \nbundleVersion: {2}, \nclientVersion: {3}, \ncacheExists:{4}", 
                        savedata.clientVersion, 
                        savedata.data, 
                        LoaderSetting.instance.bundleVersion, 
                        savedata.clientVersion == LoaderSetting.instance.bundleVersion,
                        AssetBundleCacheIO.cacheExists(savedata));
                }
                // A local load takes its values from the save only when the saved client version
                // equals the current bundleVersion and the cached file exists. Otherwise the XML
                // values stay.
                if (savedata != null 
                    && savedata.clientVersion == LoaderSetting.instance.bundleVersion 
                    && AssetBundleCacheIO.cacheExists(savedata)
                ) {
                    Debug.Log ("<color=#ffffff>2. load from local cache \n@{0} ver.{1}/ ver.{2}/ item.version:{3} / item.contains_version:{4}</color>", preload, savedata == null ? "empty":savedata.version.ToString(), savedata == null ? "empty":savedata.contains_version.ToString(), item.version, item.contains_version);
                    item.Set (savedata);
                    return true;
                } else {
                    Debug.Log ("<color=#ffffff>3. load from new local \n@{0} ver.{1}/ ver.{2}/ item.version:{3} / item.contains_version:{4}</color>", preload, savedata == null ? "empty":savedata.version.ToString(), savedata == null ? "empty":savedata.contains_version.ToString(), item.version, item.contains_version);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true only for ListDownloadOnly settings outside the tutorial. CheckPreload always
    /// returns false, so true comes only from a reboot. Because the || stops once CheckReboot is
    /// true, the preload reload is skipped in that case.
    /// </summary>
    bool downloadPostAction(IAssetBundleReloadSetting setting){

        // すでにダウンロードして再起動が必要なパックの場合は停止する
        Func<bool> CheckReboot = delegate {
            // Reboots when any entry marked reboot was freshly downloaded, not taken from cache.
            if (setting.entries.Where(
                    c=> c.Value.reboot == true 
                    && c.Value.isDownloaded == ABundleHundler.downloadType.download).Count() > 0) {

                Debug.LogWarning ("<color=#ffffff>call reboot from assetbundle </color>");
                // アプリ本編への移行を防ぐ
                LoaderSetting.SkipBootFrame = IsAutoBootframeJump;
                LoaderSetting.SkipAwakePrefab = true;
                OnBoot.instance.Reboot();
                return true;
            }

            return false;
        };

        Func<bool> CheckPreload = delegate {
            if (setting.entries.Where(
                    c=> c.Value.name == preload 
                    && c.Value.isDownloaded == ABundleHundler.downloadType.download).Count() > 0) {

                Debug.LogWarning ("<color=#ffffff>call reload Messagestable of BackGroundFrame , and LoadJsons_TipsData </color>");

                // After a fresh preload download, the BackGroundFrame message table is rebuilt
                // from the new data, and tips are reloaded when a tips loader exists.
                Messages.Remove (typeof(BackGroundFrame).ToString());
                LocationEntityBase<BackGroundFrame> .getInstance ().setMessageTable ();

                if (ILoadJsonUserDefault<TipsData>.GetInstance ()) {
                    LoadStreamPolling.Create<LoadJsons_TipsData>(ILoadJsonUserDefault<TipsData>.GetInstance () as LoadJsons_TipsData);
                }
            }
            return false;
        };


        switch (setting.type) {
            case IAssetBundleReloadSetting.loadType.ListDownloadOnly:
                if (!Account.IsTutorial) {
                    if (CheckReboot() || CheckPreload()){
                        Debug.LogWarning("<color=#ffffff>downloadPostAction : list @ {0}\ntype@ {1}, setting.fromServer@ {2}</color>", 
                            setting.access,
                            setting.type,
                            setting.fromServer
                        );
                        return true;
                    }
                }
                break;
        }
        return false;
    }


	#region AutoCacheReload

	/// <summary>
	/// Shows the version-change dialog. Its action sets SkipBootFrame, closes the dialog and then
	/// cleans the cache.
	/// </summary>
	void checkDownloadMajorVersion(){
		var messages = AutoCacheReloadMessage ();

        DialogController.setActive (messages, delegate {
            // DL不可でダイアログ表示で仕様を選択する
            LoaderSetting.SkipBootFrame = true;
            DialogController.setActive (false, delegate {
                UtilityAssetBundleLoading.CleanCache ();
            });
        });
	}
	private string[] AutoCacheReloadMessage(){
        // The localized message is split on commas into the dialog's parts.
        return Messages.get(LocationEntityBase<BackGroundFrame> .getInstance ().transform, "AssetBundleDLFromXML.AutoCacheReloadMessage").Split(',');
    }
	#endregion

    #region mods
    /// <summary>
    /// 指定のデータがあてはるならtrue　得られた場合は引数に設定をセットする
    /// </summary>
    /// <returns><c>true</c>, if update was ised, <c>false</c> otherwise.</returns>
    /// <param name="keys">Keys.</param>
    /// <param name="result">Result.</param>
    public static bool isUpdate(string[] keys, ref List<ABundleHundler> result){
        bool r = false;

        var hs = getAssets ();
        foreach (var key in keys) {
            if (hs.ContainsKey (key) ) {
                var check = hs [key];
                if (check.isToLoad (check.getSavedata ())) {
                    result.Add (check);
                    r = true;
                }
            }
        }
		return r;
	}

	/// <summary>
	/// Checks only the registered assets, not the queued settings.
	/// </summary>
	public static bool Exists(string key){
		return getAssets ().ContainsKey (key);
	}

	/// <summary>
	/// 指定アセットからロードする
	/// </summary>
	/// <param name="keys">Keys.</param>
	/// <param name="callback">Callback.</param>
	public static void LoadFromKeys(string[] keys, System.Action callback
            , bool view_information = true
            , bool isOriginAccess = true
            ){

        // Builds a one-off AllReloadAsset setting. It loads from the server unless an
        // AssetBundleTutorialLoading instance exists, and it skips cache access during an
        // all-download.
        Debug.Log ("<color=#12FF00>view_information? {1}, 1.load keys at...{0}</color>", string.Join (", ", keys), view_information);
        // 一時的にアンロックして、ロードをすませる
		IAssetBundleReloadSetting setting
		= new IAssetBundleReloadSetting (true) {
            fromServer = ! LocationEntityBase<AssetBundleTutorialLoading>.getInstance(),
            type = IAssetBundleReloadSetting.loadType.AllReloadAsset,
            isShowGauge = view_information,
            isCacheAccesss = (DialogLoadingController.getInstance () && DialogLoadingController.getInstance ().isAllDownload) ? false : true,
            isOriginAccess = isOriginAccess,
            access = IAssetBundleReloadSetting.accessFrom.FactoryAsset,
		};



        Debug.Log ("getAssets() {0}", getAssets () == null ? 0 : getAssets ().Count);
        // Each known key goes through the same preload check and setting link as in setLoader. A
        // key listed twice makes entries.Add throw.
        foreach (var key in keys) {
            if (getAssets ().ContainsKey (key)) {
                var check = getAssets () [key];
                CheckABundleHundler (setting, ref check);
                check.SetSetting (setting);
                setting.entries.Add (key, check);
            } else if (key == "BGM_Default"){
                // フォールバックが効いているので存在しないのが通常状態
                Debug.LogError ("LoadFromKeys !contains key ...{0}", key);
            } else {
                // バージョンのキーを持っていない場合はタイトルにリトライさせる
                Debug.LogError ("LoadFromKeys !contains key ...{0}", key);
                System.Action callback_fail = delegate {
                    BackGroundFrame.next_state = new LLState_BootFrame(true);
                };

                // Any other missing key stops the call without queueing anything, so callback
                // never runs; accepting the dialog sends the game back to the boot frame.
                dialog("AssetBundleDLFromXML.LoadFromKeys.MissingKey", callback_fail, key);
                return;
            }
        }

        // A no-op AddList, so loads started here never add to NewAsset.
        setting.AddList = delegate(ABundleHundler ss, AddDownloadType tp) {
        };


		setting.callback = callback;
        // Needs an instance, since the setting is queued on it.
        instance.AddEntry (setting);
	}

    /// <summary>
    /// Item of the ReloadAssetBundleEntiry queue. Update sets isStarted; isLoaded is set by
    /// ReloadAssetBundle's LoadFromKeys callback.
    /// </summary>
    [System.Serializable]
    public class ReloadEntryData{
        public string name;
        public bool showinfo;
        public bool isStarted = false;
        public bool isLoaded = false;
    }

	/// <summary>
	/// 確認つきでロードを行う
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="callback">Callback.</param>
	/// <param name="args">Arguments.</param>
	public static void dialog(string key, System.Action callback, params object[] args){
		// The message is split on commas, and its third part is used as the accept button's text,
		// so it needs at least three parts.
		var message = Messages.get (LocationEntityBase<BackGroundFrame>.getInstance ().transform, key, args).Split (',');
		DialogController.setActive (
			message, 
			new Dictionary<DialogController.selector, DialogController.Customize> () {
				// post: 再読み込みの確認 で OKボタンが押されたらコールバックを呼ぶ
				{ DialogController.selector.accept, new DialogController.Customize () {
						text = message [2], 
						action = delegate {
							// The dialog is closed before the callback runs, so the callback may
							// open a new one.
							DialogController.setActive (false);
							callback ();
						}
					}
				},
			},
			DialogRequestManager.Request.RequestType.message
		);
	}

	#endregion


	#region setting_list

	/// <summary>
	/// Searches the entries of every queued setting, including the one that is running.
	/// </summary>
	private bool isEntryContains(string checkname){
        foreach (var setting in AssetBundleReloadSettings) {
            foreach (var entity in setting.entries.Values) {
                if (entity.name == checkname){
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// FIFO queue; Update runs only its head, so settings load one after another.
    /// </summary>
    [SerializeField] private List<IAssetBundleReloadSetting> AssetBundleReloadSettings = new List<IAssetBundleReloadSetting>();
    private static object AssetBundleReloadSettingsLocker= new object();
    /// <summary>
    /// The lock is shared with Update, so a setting is queued only after InitLoadList has prepared
    /// its entries and reserve list, never half-prepared.
    /// </summary>
    private void AddEntry(IAssetBundleReloadSetting s){

        lock(AssetBundleReloadSettingsLocker){
            s.names = s.entries.Select (c => c.Key).ToList();

            Debug.Log ("<color=#fff000>AddEntry : {0}</color>", string.Join(",", s.names.ToArray()));

            InitLoadList(s);
            AssetBundleReloadSettings.Add (s);
        }
    }

    /// <summary>
    /// Drives both queues and the idle cache flush once per frame.
    /// </summary>
    private void Update(){

        lock(AssetBundleReloadSettingsLocker){
            // リロード用の読み込み
            if (AssetBundleReloadSettings.Count > 0) {
                var settings = AssetBundleReloadSettings.ElementAt (0);
                // StartCoroutine runs startLoadCoroutine up to its first yield right away, and
                // isStarted is set in that span, so the next frame does not start it again.
                if (!settings.isStarted) {
                    StartCoroutine (startLoadCoroutine (settings));
                }

                // Removed only after its callback has run and isLoaded has been set at the end of
                // startLoadCoroutine.
                if (settings.isStarted && settings.isLoaded) {
                    AssetBundleReloadSettings.RemoveAt (0);
                }
            }


            #region unloadCache
            // アンロード後に同一アセットを読み込むとキャッシュがテクスチャ化された状態になっている不具合回避用
            if (ReloadAssetBundleEntiry.Count > 0) {
                var re = ReloadAssetBundleEntiry.ElementAt (0);
                if (re.isStarted == false) {
                    // Unlike settings, reload entries are marked started here, before the
                    // coroutine begins.
                    re.isStarted = true;
                    StartCoroutine (ReloadAssetBundle (re));
                }
                if (re.isStarted && re.isLoaded){
                    ReloadAssetBundleEntiry.RemoveAt(0);
                }
            }
            #endregion

            if (!cacheIOWWW) {
                cacheIOWWW = GetComponent<AssetBundleCacheIOWWW> ();
                if (!cacheIOWWW) {
                    cacheIOWWW = gameObject.AddComponent<AssetBundleCacheIOWWW> ();
                }
            }

            // ロードコルーチンが終了している状態で、全てのロードリストが実行されていないことを確認し、
            // キャッシュの状態をクリアする
            if (
                !LoadBase.isLoading()
                && AssetBundleReloadSettings.Count == 0
                && ReloadAssetBundleEntiry.Count == 0
                && cacheIOWWW.isActive){
                AssetBundleCacheIO.Clear ();
                cacheIOWWW.Execute ();
            }
        }
    }

    /// <summary>
    /// True when the name is in any queued setting, or when its registered handler is flagged as a
    /// load entry.
    /// </summary>
    public bool isLoadEntry(string name){
        if (isEntryContains(name)) {
            return true;
        }
        return hundle (name) != null && hundle (name).isLoadEntry;
    }


    // アンロード後に同一アセットを読み込むとキャッシュがテクスチャ化された状態になっている不具合回避用
    [SerializeField] public List<ReloadEntryData> ReloadAssetBundleEntiry = new List<ReloadEntryData>();

    /// <summary>
    /// Forces an unload, waits one frame, then queues a LoadFromKeys for the same name. It waits
    /// until that load's callback sets isLoaded, which only that callback does.
    /// </summary>
    private IEnumerator ReloadAssetBundle(ReloadEntryData setting){
        Unload (new string[]{setting.name}, false);
        yield return true;
        LoadFromKeys (new string[] { setting.name }, delegate {
            setting.isLoaded = true;
        }, setting.showinfo);

        while(setting.isLoaded == false){
            yield return true;
        }
    }

    /// <summary>
    /// Runs one setting to the end: indicators first, the list merge, each entry's load, the
    /// post-download checks, then the callback and indicator cleanup.
    /// </summary>
    private IEnumerator startLoadCoroutine(IAssetBundleReloadSetting setting){
        string log = string.Empty;
        mGUIMessage_MainStep = null;

        setting.isStarted = true;
        // The gauge is shown only if the setting asks for it, but it is hidden at the end either
        // way.
        if (setting.isShowGauge){
			LoadBase.isLoading(true, (object)loading);
        }
		int _ProcessNextframCount = 0;

		current_setting = setting;


		// The tips screen appears only for factory-asset loads that go beyond list download, with
		// tutorial tips during the tutorial.
		if (setting.type != IAssetBundleReloadSetting.loadType.ListDownloadOnly
		    && setting.access == IAssetBundleReloadSetting.accessFrom.FactoryAsset) {
			// ヒント画面の表示
			if (Account.IsTutorial) {
				LoadBase.isLoadingTips (true, (object)tips_download_key, TipsData.typeCode.tutorial);
			} else {
				LoadBase.isLoadingTips (true, (object)tips_download_key, TipsData.typeCode.maxdownload);
			}

		}

		#region setAssets の前に一旦アセットのデータ一覧を更新する
		// getAssets に格納して、以降はそれが取得されるようになる
		if (setting.fromxml.Count() > 0) {
			Debug.Log ("<color=#ffffff>AssetBundleList update ...count: {0} </color>", setting.fromxml.Count);
			setAssets (setting.fromxml);
			if (++_ProcessNextframCount > setAssetsNextfram) {
				_ProcessNextframCount = 0;
				yield return true;
			}
		}
		#endregion
		int checkcount = 0;
        foreach ( var s in setting.entries.Values){
            // Each entry's loadProcess is drained inline, so every one of its yields becomes a
            // frame of this coroutine.
            System.Collections.IEnumerator process = loadProcess(setting, s);
            while (process.MoveNext()){
                yield return true;
            }



            log = string.Format("...5. ok {0} / {1}", ++checkcount, setting.entries.Values.Count);
            mGUIMessage_MainStep = null;
			if (++_ProcessNextframCount > ProcessNextframCount) {
				_ProcessNextframCount = 0;
				yield return true;
			}

        }
		#region isAllDownload の扱いを解除する
		// Cleared once every entry has loaded, so the next request goes back to normal cache
		// access.
		if (DialogLoadingController.getInstance () != null) {
			DialogLoadingController.getInstance ().isAllDownload = false;
		}
		#endregion

		#region ロードした情報を使うところで 必要なものをダウンロードさせる

		// Evaluated once. When it is true, the loop yields every frame and never reaches the
		// callback, leaving control to the reboot it started.
		var enumrater = downloadPostAction (setting);
		while (enumrater) {
			yield return true;
		}
		#endregion


        // The callback runs before the indicators are hidden and before isLoaded is set. Update
        // removes the setting on a later frame.
        setting.callback();
		LoadBase.isLoadingTips(false, (object)tips_download_key, TipsData.typeCode.all);
		LoadBase.isLoading(false, (object)loading);
        setting.isLoaded = true;


        log = string.Format("...6. all ok {0} / {1}", checkcount, setting.entries.Values.Count);
        mGUIMessage_MainStep = null;

    }

    private IEnumerator loadProcess(IAssetBundleReloadSetting setting, ABundleHundler s){

        string log = string.Empty;
        // Only entries that InitLoadList marked to open run their load coroutine; the rest go
        // straight to being marked done.
        if (s.isOpenAssetBundle){
            log = string.Format("...1. call startLoadCoroutine {0}: {1}: {2}", s.name, s.version, s.GetHashCode());
            mGUIMessage_MainStep = string.Format("{0}\n{1}", mGUIMessage_MainStep, log);


            System.Threading.Monitor.Enter(current_load_hundle);
            try {
                // Waits while another handler holds isloading, so one bundle's isToLoadCoroutine
                // runs at a time, even across the settings queue and reload queue.
                while (isloading.Count > 0){
                    yield return true;
                }

                isloading.Add(s);
                System.Collections.IEnumerator enumlator = s.isToLoadCoroutine();
                log = string.Format("...2. check {0}: {1}: {2}", s.name, s.version, s.GetHashCode());
                mGUIMessage_MainStep = string.Format("{0} * {1}", mGUIMessage_MainStep, log);

                while (enumlator.MoveNext()){
                    mGUIMessage_MainStep = string.Format("{0}.", mGUIMessage_MainStep);
                    yield return true;
                }


                log = string.Format("...3. check {0}: {1}: {2}", s.name, s.version, s.GetHashCode());
                mGUIMessage_MainStep = string.Format("{0} * {1}", mGUIMessage_MainStep, log);

                isloading.Clear();
                log = string.Format("...4. loaded {0}: {1}: {2}", s.name, s.version, s.GetHashCode());
                mGUIMessage_MainStep = string.Format("{0} * {1}", mGUIMessage_MainStep, log);

            }finally{
                System.Threading.Monitor.Exit(current_load_hundle);
            }
        }
        // Marked done whether or not the bundle was opened, which lets
        // isFinish_DownloadReserveCollection reach true.
        information_reserve_collection_Set(s.name, true);
        yield return true;
    }

    /// <summary>
    /// True when the collection is empty or when every status is true.
    /// </summary>
    public bool isFinish_DownloadReserveCollection(){
        return (information_reserve_collection.Count > 0 
            && information_reserve_collection.All(c=> c.Value) == true
            || information_reserve_collection.Count == 0);
    }
    public void Clear_DownloadReserveCollection(){
        information_reserve_collection.Clear();
    }

    /// <summary>
    /// Clears the reserve list once everything in it has finished. Otherwise, when a gauge is
    /// shown, assets still pending are switched to show it. Downloadable entries not yet listed are
    /// then added as pending.
    /// </summary>
    private void setReserveList(IAssetBundleReloadSetting setting){
        if (isFinish_DownloadReserveCollection()) {
            Clear_DownloadReserveCollection();
        } else if (setting.isShowGauge) {
            foreach(var mod in getAssets()){
                if (information_reserve_collection.Where(cc=> cc.Value == false).Select(c=> c.Key).Contains(mod.Key)){
                    mod.Value.ChangeShowGauge (true);
                }
            }
        }

        foreach(var item in setting.entries.Values){
            if(item.isDownloadable() 
                && !information_reserve_collection_ContainsKey(item.name) 
            ){
                information_reserve_collection_Add (item.name);
            }
        }

    }


    /// <summary>
    /// Removes every saved record for which this handler's isToLoad returns true. It then adds a
    /// fresh record and stores the list if the name had no record or if anything was removed.
    /// Example: one outdated record with this name is removed, count is 1, and a new record is
    /// added. If that record is current, count is 0, the name still has a record, and nothing is
    /// stored.
    /// </summary>
    public void setToLoadList(ABundleHundler setting){
        int count = 0;

        SaveGameList<ABSettingFormat, ABSettingSaveJsonData> saveHundle = SaveDataOfAssetBundleHistory;
        Func<int> getCount = delegate {
            return saveHundle.list.Where (c => c.name == setting.name).Count ();
        };
        if (getCount () > 0) {
            for (int i = 0; i < saveHundle.list.Count (); i++) {
                var v = saveHundle.list.ElementAt (i);
                if ( setting.isToLoad(v) ) {
                    count++;
                    saveHundle.list.RemoveAt (i);
                }
            }
        }
        if (getCount () == 0 || count > 0) {
            saveHundle.list.Add (new ABSettingFormat ().Set (setting));
            SaveDataOfAssetBundleHistory = saveHundle;
        }
    }
    #endregion



	#region InitLoadList

	/// <summary>
	/// Clears each entry's previous isToLoadCoroutine result before a new run.
	/// </summary>
	void resetTmpResult(Dictionary<string, ABundleHundler> entrues){
		foreach (var item in entrues.Values) {
			item.ResetIsToLoadCoroutineResult ();
		}
	}

	/// <summary>
	/// Called by AddEntry before queueing.
	/// </summary>
	private void InitLoadList(IAssetBundleReloadSetting setting){
		current_setting = setting;

		resetTmpResult (setting.entries);

		setReserveList (setting);

		foreach (var item in setting.entries.Values) {
			
			// Downloadable entries are set to open before AddList sees them, so AddList's
			// not-opened check keeps them out of NewAsset.
			if (item.isDownloadable ()) {
				item.isOpenAssetBundle = true;
                item.Addfrom = ABundleHundler.AddType.isToLoadCoroutine_ResultGet;
                setting.AddList (item, AddDownloadType.Recover);
			} else if (item.isUpdateCheck() && setting.type == IAssetBundleReloadSetting.loadType.ListDownloadOnly){
                Debug.Log ("<color=#ffffff>isUpdateCheck .. {0}</color>", item.name);
                // アセットバンドルが必要な場合
                item.isOpenAssetBundle = false;
                item.isReloadable = true;
                item.Addfrom = ABundleHundler.AddType.none;
                setting.AddList (item, AddDownloadType.Versionup);
            }

		}
	}

    /// <summary>
    /// Kind of addition passed to the AddList callback: InitLoadList passes Recover for
    /// downloadable entries and Versionup for update-check entries.
    /// </summary>
    public enum AddDownloadType{
        None,
        NewEntry,       // 新規追加
        Versionup,      // バージョンアップ
        Recover

    }

	#endregion


    /// <summary>
    /// Destroys the loader's whole GameObject, not just the component.
    /// </summary>
    public void OnDestroy(){
        if (loader_instance != null) {
            UnityEngine.Object.Destroy (loader_instance.gameObject);
        }
    }

    /// <summary>
    /// Matched by name against each handler's category string, for example "Quest".
    /// </summary>
    public enum AssetCategory{
        Preload,
        BootFrame,
        Quest,
        Tutorial,
    }

    /// <summary>
    /// Handlers whose category string is "Preload".
    /// </summary>
    public static ABundleHundler[] getAssetOnPreload(){
        return getAssets ().Where (c => c.Value.category == AssetCategory.Preload.ToString()).Select (c=>c.Value).ToArray ();
    }

    /// <summary>
    /// クエスト時だけでなくて、ログインのＡＢも取得してしまう
    /// </summary>
    /// <returns>The asset on boot frame.</returns>
    public static ABundleHundler[] getAssetOnBootFrame(){
		// Boot frame selection also includes Preload and Quest entries.
		return getAssets().Where (c => c.Value.category == AssetCategory.BootFrame.ToString()
			|| c.Value.category == AssetCategory.Preload.ToString ()
			|| c.Value.category == AssetCategory.Quest.ToString ()).Select(c=>c.Value).ToArray ();
    }
	/// <summary>
	/// Always returns an empty array.
	/// </summary>
	public static ABundleHundler[] getAssetOnBootFrame_Tutorial(){
		return new ABundleHundler[0];
	}
	/// <summary>
	/// Handlers whose category string is "Quest".
	/// </summary>
	public static ABundleHundler[] getAssetOnQuest(){
		return getAssets().Where (c => c.Value.category == AssetCategory.Quest.ToString()).Select(c=>c.Value).ToArray ();
	}
    public static ABundleHundler[] getAssetOnQuest_Tutorial(){
        // Selects built-in bundles that are not onetime, whatever their category.
        return getAssets().Where (c => c.Value.builtin && !c.Value.onetime).Select(c=>c.Value).ToArray ();
    }


    public static ABundleHundler[] getAssetBuiltin(){
        // Selects built-in bundles that came from the content-id list.
        return getAssets().Where (c => c.Value.builtin && c.Value.fromindex == LoaderSetting.assetbundle_content_id).Select(c=>c.Value).ToArray ();
    }


    /// <summary>
    /// The same entries that _Unload would release without forcing: a loaded bundle that is onetime
    /// or whose KEEPLINK_NOTUNLOAD setting is off.
    /// </summary>
    public static string[] getAssetOnClearList(){
        if (isAssets ()) {
            return getAssets ()
                .Where (c => (c.Value.onetime || !LoaderSetting.instance.setting_AssetBundleLoad.KEEPLINK_NOTUNLOAD) && c.Value.assetbundle != null)
                .Select (c => c.Key).ToArray ();
        } else {
            return new string[]{ };
        }
    }

    /// <summary>
    /// False without an instance or while no asset is registered.
    /// </summary>
    public static bool isAssets(){
        return instance && instance.assets.Count > 0;
    }

    /// <summary>
    /// Master list of known handlers; getAssets serves a name-keyed dictionary built from it.
    /// </summary>
    [SerializeField] private List<ABundleHundler> assets = new List<ABundleHundler> ();
    /// <summary>
    /// The dictionary is rebuilt from assets whenever it is empty, so changes to assets must be
    /// followed by Reset_getAssetsCache. Duplicate names in assets make ToDictionary throw. Without
    /// an instance a new empty dictionary is returned.
    /// </summary>
    public static Dictionary<string, ABundleHundler> getAssets(){
        if (instance != null) {
            if (instance.getAssetsCache.Count == 0) {
                instance.getAssetsCache = instance.assets.ToDictionary (c => c.name, c => c);

            }
			return instance.getAssetsCache;
        }
        return new Dictionary<string, ABundleHundler> ();
    }



    /// <summary>
    /// Emptying the cache makes the next getAssets call rebuild it.
    /// </summary>
    public static void Reset_getAssetsCache(){
        if (instance != null) {
            instance.getAssetsCache.Clear ();
        }
    }

    private Dictionary<string, ABundleHundler> getAssetsCache = new Dictionary<string, ABundleHundler>();


	/// <summary>
	/// Removes only the first handler with that name and invalidates the cache.
	/// </summary>
	private static void removeAsset(string removename){
		for (int i = 0; i < instance.assets.Count; i++) {
			if (instance.assets [i].name == removename) {
				instance.assets.RemoveAt (i);
                Reset_getAssetsCache();
				break;
			}
		}
	}
	/// <summary>
	/// New names are appended. For a name already present, the existing handler object is kept and
	/// the listed fields are copied onto it, so other references to it see the new values, and
	/// fields not copied, such as the loaded bundle, stay as they were.
	/// </summary>
	public static void setAssets (List<ABundleHundler> addList){
		string[] names = instance.assets.Select (c => c.name).ToArray ();
		Func<string, bool> exist = checkname => {
			return names.Contains(checkname);
		};
		Func<string, ABundleHundler> getExistEntity = checkname => {
			foreach (var item in instance.assets){
				if ( item.name == checkname){
					return item;
				}
			}
			return null;
		};
        if (addList.Count > 0) {
            foreach (var entry in addList) {
                if ( ! exist(entry.name)){
                    instance.assets.Add (entry);
                } else {
                    // 初期にダウンロードしたアセットはバージョンが異なった場合はロードしない
                    var hundle = getExistEntity(entry.name);
                    hundle.loader = entry.loader;
                    hundle.contents_crc = entry.contents_crc;
                    hundle.crc = entry.crc;
                    hundle.version = entry.version;
                    hundle.contains_version = entry.contains_version;
                    hundle.dontUnload = entry.dontUnload;
                    hundle.category = entry.category;
                    hundle.name = entry.name;
                    hundle.fromindex = entry.fromindex;
                    hundle.builtin = entry.builtin;
                    hundle.onetime = entry.onetime;
                    hundle.readtype = entry.readtype;
                    hundle.revision = entry.revision;
                    hundle.reboot = entry.reboot;
                    hundle.url = entry.url;
                    hundle.CONTENTS_CRC_Android = entry.CONTENTS_CRC_Android;
                    hundle.CONTENTS_CRC_iPhone = entry.CONTENTS_CRC_iPhone;
                    hundle.CONTENTS_CRC_WebPlayer = entry.CONTENTS_CRC_WebPlayer;
                    hundle.CRC_Android = entry.CRC_Android;
                    hundle.CRC_iPhone = entry.CRC_iPhone;
                    hundle.CRC_WebPlayer = entry.CRC_WebPlayer;
                }
                // Invalidated after every entry so that the next getAssets call sees the merged
                // list.
                Reset_getAssetsCache ();
            }
		}
	}

    /// <summary>
    /// Returns null for an unknown name instead of throwing.
    /// </summary>
    public ABundleHundler hundle(string name){
        return getAssets ().ContainsKey (name) == false ? null : getAssets () [name];
    }

    /// <summary>
    /// Looks up the loaded bundle registered under that name in entitys.
    /// </summary>
    public AssetBundle table(string name) {
        return GetAssetBundleEntity(name);
    }
    /// <summary>
    /// Returns the live list, not a copy.
    /// </summary>
    public List<AssetBundleInfo> GetEntitys() {
        return this.entitys;
    }

    [SerializeField] public List<DebugAssetBundles> entitys_log = new List<DebugAssetBundles>();

    [System.Serializable]
    public class DebugAssetBundles
    {
        public List<AssetBundleInfo> entitys = new List<AssetBundleInfo>();
    }

    /// <summary>
    /// One registered bundle with its owning handler; loadtime is the game time at which it was
    /// registered.
    /// </summary>
    [System.Serializable]
    public class AssetBundleInfo
    {
        public string name;
        public ABundleHundler entry;
        public AssetBundle assetBundle;
        public UseType usetype;
        public string[] contents;
		public int contents_count;

        public float loadtime;
        public AssetBundleInfo()
        {
            loadtime = Time.time;
        }

        public enum UseType
        {
            cache,
            download,
        }
    }

    [SerializeField] List<AssetBundleInfo> entitys = new List<AssetBundleInfo>();

    /// <summary>
    /// First registered bundle with that name, or null.
    /// </summary>
    public AssetBundle GetAssetBundleEntity(string name)
    {
        foreach (var a in entitys)
        {
            if (a.name == name)
            {
                return a.assetBundle;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces any registration under key. A null value just removes the registration.
    /// </summary>
    public void AddAssetBundleEntityOfCache(string key, ABundleHundler from ,AssetBundle value)
    {
        for (int i = 0; i < entitys.Count; i++)
        {
            var item = entitys.ElementAt(i);
            if (item.name == key)
            {
                entitys.RemoveAt(i);
            }
        }

        if (value != null)
        {
            entitys.Add(new AssetBundleInfo()
            {
                name = key,
                entry = from,
                assetBundle = value
            });
        }
    }

    /// <summary>
    /// Same as the cache variant, keyed by the handler's own name.
    /// </summary>
    public void AddAssetBundleEntity(ABundleHundler from, AssetBundle value)
    {
        for (int i = 0; i < entitys.Count; i++)
        {
            var item = entitys.ElementAt(i);
            if (item.name == from.name)
            {
                entitys.RemoveAt(i);
            }
        }

        if (value != null)
        {
            entitys.Add(new AssetBundleInfo()
            {
                name = from.name,
                entry = from,
                assetBundle = value
            });
        }
    }
    /// <summary>
    /// Deletes the whole saved asset-bundle history.
    /// </summary>
    [ContextMenu("savedata Delete")]
    void savedataDelete(){

        SaveGameList<ABSettingFormat, ABSettingSaveJsonData>.Delete ();
    }

    /// <summary>
    /// Logs the name and version of every saved history record.
    /// </summary>
    [ContextMenu("check assetbundle savedata")]
    void checkAssetBundleSavedata(){
        foreach (var save in SaveDataOfAssetBundleHistory.list) {
            Debug.Log ("save @ {0} : {1}", save.name, save.version);
        }
    }
    /// <summary>
    /// Logs each registered key with its loaded bundle, if any.
    /// </summary>
    [ContextMenu("getAssetsTest")]
    void getAssetsTest(){
        Debug.Log ("getAssets? \n{0}", string.Join(" \n ", getAssets().Select(c=> "key: " + c.Key + " assetBundle: " + c.Value.assetbundle).ToArray()));
    }

}
