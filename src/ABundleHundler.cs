/*
 * Holds the state of one asset bundle entry read from an XML element, decides whether it needs
 * loading by comparing its version and CRCs with a saved record, and loads it in a coroutine.
 * Set(XmlElement, string) fills the fields. isToLoadCoroutine then reuses the bundle held by
 * AssetBundleDLFromXML, reads a local encrypted file or local cache, or downloads through a loader
 * component, and records which path it took in isDownloaded. isLoadEntry, guarded by a shared
 * lock, makes a second coroutine for the same handler wait while a load runs. The loading-dialog
 * state is static, so all handlers share it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


[System.Serializable]
public class ABundleHundler : ABSettingFormat
{
	public bool isOpenAssetBundle = true;
	/// <summary>
	/// When false and no cached bundle was found, the coroutine ends with downloadType.none instead
	/// of downloading.
	/// </summary>
	public bool isOriginAccess = true;
	/// <summary>
	/// When false, the coroutine skips local reads, and an entry that is not new or updated ends
	/// with downloadType.none.
	/// </summary>
	public bool isCacheAccesss = true;

	[SerializeField]string Key;

	/// <summary>
	/// Text form of the CRC pair built in Set(XmlElement, string); crc 12 and contents_crc 34 give
	/// "12 / 34".
	/// </summary>
	[SerializeField]string _contents_crc;
	[SerializeField]public string _Version;

	/// <summary>
	/// Source id passed to Set(XmlElement, string); isBuiltinContains compares it with the builtin
	/// id.
	/// </summary>
	public string fromindex;
	public string url;
	[SerializeField]public AddType Addfrom;
	public bool isLoadEntry;
	public bool isError;

	/// <summary>
	/// Component type added by the loading code; it is assigned only while the application is
	/// playing.
	/// </summary>
	public System.Type loader;

	public downloadType isDownloaded = downloadType.none;

	public bool checksetting_assigned = false;
	public bool checksetting_ShowGauge;
	public IAssetBundleReloadSetting.accessFrom checksetting_AccessFrom;
	public IAssetBundleReloadSetting.loadType checksetting_LoadType;

	public bool isReloadable;

	public bool isOnetimeLoaded = false;

	public string from_crc_debug;
	/// <summary>
	/// CRC value held before the first Set(ABSettingFormat) overwrote it; 0 means nothing is
	/// recorded yet.
	/// </summary>
	public uint from_crc;
	public uint from_contents_crc;

	/// <summary>
	/// Gates every debug log in this class.
	/// </summary>
	bool isLoadDebugLog = false;
	
	#region Create From XML
	/// <summary>
	/// Last dialog request, so repeated show or hide calls return early.
	/// </summary>
	enum LastInfoShowBool{none,onTrue,onFalse,}
	static LastInfoShowBool lastInfoShowBool = LastInfoShowBool.none;
	static object lastInfoShowBoolHundle = new object();
	/// <summary>
	/// Hide coroutine currently running; it is stopped before a new one starts.
	/// </summary>
	static IEnumerator setActiveFalse_Last;
	public AssetBundleDLFromXML.AssetBundleInfo.UseType useType { get; set; }
	/// <summary>
	/// There is no field behind this property; reads look the bundle up by name in
	/// AssetBundleDLFromXML, and writes register it there.
	/// </summary>
	public AssetBundle assetbundle
	{
		get { return AssetBundleDLFromXML.instance.table (name); }
		set {
			AssetBundleDLFromXML.instance.AddAssetBundleEntity (this, value);
		}
	}

	/// <summary>
	/// Clears the entry and reloadable flags, then unloads any held bundle and clears it through
	/// the setter.
	/// </summary>
	void reset_hundler(bool unloadAllLoadObjects = false)
	{
		this.isLoadEntry = false;
		this.isReloadable = false;
		if (this.assetbundle) {
			Debug.Log ("execute unload @ {0} ver. {1}", this.name, this.version);
			this.assetbundle.Unload (unloadAllLoadObjects);
			this.assetbundle = null;
		}
	}

	void cacheClearExecute(){
		// Tries the delete once. The handler is marked reloadable only if it reports success.
		if (AssetBundleCacheIO.Delete (this, this.onetime)) {
			this.isReloadable = true;
		}
	}

	/// <summary>
	/// The cache file is deleted before the bundle is unloaded.
	/// </summary>
	public void UpdateCache( bool isClear = false, bool unloadAllLoadObjects = false){
		if (isClear) {
			cacheClearExecute();
		}
		reset_hundler( unloadAllLoadObjects);
	}

	/// <summary>
	/// Keeps the first CRC pair in from_crc and from_contents_crc so that ResetCrc can restore it.
	/// For example, crc 5 set from 9 gives from_crc 5 and crc 9; a later Set from 11 leaves
	/// from_crc at 5.
	/// </summary>
	public ABundleHundler Set(ABSettingFormat from)
	{
		from_crc_debug = string.Format ("set crc :{0}, {1} x {2}, {3} @ {4}", this.crc, this.contents_crc, from_crc, from_contents_crc, this.name);
		if (isLoadDebugLog) {
			Debug.Log ("change_crc_debug : {0}", from_crc_debug);
		}
		if( this.from_crc == 0){
			this.from_crc = this.crc;
		}
		if( this.from_contents_crc == 0){
			this.from_contents_crc = this.contents_crc;
		}
		this.crc = from.crc;
		this.contents_crc = from.contents_crc;
		return base.Set (from) as ABundleHundler;
	}
	/// <summary>
	/// Restores each recorded nonzero CRC and returns true if at least one was restored; the
	/// recorded values stay, so a later Set keeps the same originals.
	/// </summary>
	public bool ResetCrc()
	{
		string before_change_attr= string.Format("reset crc :{0}, {1} x {2}, {3} @ {4}", this.crc, this.contents_crc, from_crc, from_contents_crc, this.name);
		bool isChanged = false;
		if( this.from_crc > 0){
			this.crc = this.from_crc;
			isChanged = true;
		}
		if( this.from_contents_crc > 0){
			this.contents_crc = this.from_contents_crc;
			isChanged = true;
		}
		if (isChanged) {
			if (isLoadDebugLog) {
				Debug.Log ("reset crc : {0}", before_change_attr);
			}
		}
		return isChanged;
	}


	/// <summary>
	/// Names ending in "__" become platform-specific keys in getAttributeKey.
	/// </summary>
	enum ASSETBUNDLE_DL_ATTRIBUTES{
		value,
		version,
		CRC__,
		CONTENTS_CRC__,
		dontUnload,
		Preload,
		category,
		builtin,
		onetime,
		readtype,
		revision,
		reboot,
	}
	/// <summary>
	/// GetAttribute turns missing or empty attributes into null, so the ?? defaults apply; text
	/// that is present but not numeric or boolean makes Parse throw.
	/// </summary>
	public ABundleHundler Set(XmlElement p,string from)
	{
		fromindex = from;
		name = GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.value));
		if( Application.isPlaying)
			loader = !LoaderSetting_Method.isDLFromServerAssetBundle( this)?typeof(LoadAssetBundles_Containts):typeof(LoadAssetBundles_WWWContaints);
		version = long.Parse ( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.version)) ?? "0");
		crc = uint.Parse( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.CRC__)) ?? "0");
		contents_crc = uint.Parse( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.CONTENTS_CRC__)) ?? "0");
		// dontUnload is also set when the name ends with "Preload".
		dontUnload = bool.Parse( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.dontUnload)) ?? "false") || name.EndsWith (getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.Preload));
		category = GetAttribute( p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.category)) ?? "none";
		builtin = bool.Parse( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.builtin)) ?? "false");
		onetime = bool.Parse( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.onetime)) ?? "false");
		readtype = GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.readtype));
		revision = GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.revision));
		reboot = bool.Parse( GetAttribute (p, getAttributeKey( ASSETBUNDLE_DL_ATTRIBUTES.reboot)) ?? "false");
		// A missing or empty platform CRC reads as 0, as crc and contents_crc do.
		CRC_WebPlayer = uint.Parse( GetAttribute (p, "CRC_WebPlayer") ?? "0");
		CONTENTS_CRC_WebPlayer = uint.Parse( GetAttribute (p, "CONTENTS_CRC_WebPlayer") ?? "0");
		CRC_Android = uint.Parse( GetAttribute (p, "CRC_Android") ?? "0");
		CONTENTS_CRC_Android = uint.Parse( GetAttribute (p, "CONTENTS_CRC_Android") ?? "0");
		CRC_iPhone = uint.Parse( GetAttribute (p, "CRC_iPhone") ?? "0");
		CONTENTS_CRC_iPhone = uint.Parse( GetAttribute (p, "CONTENTS_CRC_iPhone") ?? "0");

		Key = name;
		_contents_crc = string.Format ("{0} / {1}", this.crc, this.contents_crc);
		_Version = version.ToString();
		return this;
	}
	/// <summary>
	/// A null save means load. A save with a different name means do not load. For the same name,
	/// any difference in version or either CRC means load; for example, version 3 against saved 2
	/// returns true. Otherwise a cache file or a local encrypted file means no load, and with
	/// neither it returns !IsCachingUsed().
	/// </summary>
	public bool isToLoad(ABSettingFormat save){
		if (save == null) {
			return true;
		}
		if (this.name == save.name) {
			Action<object> c = delegate {
			};
			var isUpdated = !(save.version == this.version && save.crc == this.crc && save.contents_crc == this.contents_crc);
			if (isUpdated) {
				c(1);
				return isUpdated;
			} else {
				if (AssetBundleCacheIO.cacheExists (save)) {
					c (2);
					return false;
				} else if (AssetBundleCacheIO.localEncExists (save)) {
					c (3);
					return false;
				} else {
					c (4);
					return !IsCachingUsed();
				}
			}
		}
		return false;
	}

	public bool isEncExists()
	{
		return AssetBundleCacheIO.localEncExists (this);
	}

	public bool IsCachingUsedFromWWWFactory(){
		return IsCachingUsed();
	}
	/// <summary>
	/// Returns false, so the last branch of isToLoad returns true.
	/// </summary>
	public bool IsCachingUsed()
	{
		return false;
	}

	/// <summary>
	/// True when a bundle is held and the saved record asks for no reload.
	/// </summary>
	public bool isToLoadCoroutine_Loaded
	{
		get{
			return this.assetbundle && !this.isToLoad (getSavedata ());
		}
	}
	public bool isToLoadCoroutine_LoadedOrReload
	{
		get{
			return this.assetbundle || isIfDownloadNotLoad;
		}
	}
	/// <summary>
	/// True when the loading dialog marks all as downloading, or when the load type is
	/// UpdateAssetOnly.
	/// </summary>
	public bool isIfDownloadNotLoad
	{
		get{
			return (DialogLoadingController.getInstance () != null && DialogLoadingController.getInstance ().isAllDownload) || this.IfDownloadNotLoad ();
		}
	}

	public void ResetIsToLoadCoroutineResult(){
		this.isDownloaded = downloadType.none;
	}
	/// <summary>
	/// Returns result unchanged, so it can serve as a wait-loop condition. While loading continues,
	/// the dialog is hidden if another dialog is active; otherwise the gauge is shown if it is
	/// enabled.
	/// </summary>
	bool isDoneAndShowNowLoading(LoadAssetBundles_Containts g, bool result){
		if( result){
			information_hidden ();
		}else{
			if (DialogController.IsActiveDialog) {
				information_hidden ();
			}else{
				if (checksetting_ShowGauge) {
					information (g);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The preload bundle always gets origin access, whatever the setting says.
	/// </summary>
	public void SetSetting(IAssetBundleReloadSetting setting){
		this.isOriginAccess = this.isPreload ()?true:setting.isOriginAccess;
		this.isCacheAccesss = setting.isCacheAccesss;
		this.checksetting_ShowGauge = setting.isShowGauge;
		this.checksetting_AccessFrom = setting.access;
		this.checksetting_LoadType = setting.type;
		this.checksetting_assigned = true;
	}

	/// <summary>
	/// Origin access follows the gauge flag.
	/// </summary>
	public void ChangeShowGauge(bool bl){
		this.checksetting_ShowGauge = bl;
		this.isOriginAccess = bl;
	}
	/// <summary>
	/// Only unloads when AssetBundleDLFromXML lists this name.
	/// </summary>
	void Unload(){
		if (AssetBundleDLFromXML.getAssets ().ContainsKey (name)) {
			AssetBundleDLFromXML.Unload( new string[]{name});
		}
	}

	string mGUIMessage
	{
		get{ return !AssetBundleDLFromXML.instance?string.Empty:AssetBundleDLFromXML.instance.mGUIMessage; }
		set{ if( AssetBundleDLFromXML.instance)AssetBundleDLFromXML.instance.mGUIMessage = value;}
	}
	/// <summary>
	/// Creates a GameObject named after the bundle under caching_root and adds the loader component
	/// to it.
	/// </summary>
	LoadAssetBundles_Containts get_assetbundle_containts(bool IsCacheChecked = true)
	{
		var factory = FactoryPrefab.Initialize( new GameObject( name), caching_root);
		var c = factory.AddComponent(this.loader) as LoadAssetBundles_Containts;
		c.IsCacheChecked = IsCacheChecked;
		c.assetbundle = this;
		return c;
	}
	/// <summary>
	/// The order of the branches fixes the result. A bundle that is held and not outdated is
	/// reused. A bundle that is not outdated is read from the local encrypted file or from the
	/// cache. Otherwise it is downloaded when origin access is allowed, or it ends with none.
	/// isDownloaded records the outcome.
	/// </summary>
	public IEnumerator isToLoadCoroutine ()
	{
		mGUIMessage = null;
		mGUIMessage = string.Format(" 1-1. start isToLoadCoroutine ...{0}\n", name);
		if (isToLoadCoroutine_Loaded) {
			mGUIMessage = null;
			yield break;
		}
		// isLoadEntry marks a load in progress. A second entry waits until the bundle is assigned
		// or the first load ends, and then continues through the same steps.
		lock (AssetBundleDLFromXML.ABundleHundlerLocker) {
			if (isLoadEntry) {
				if (isLoadDebugLog) {
					Debug.Log ("[isToLoadCoroutine] 重複待機 @{0}", name);
				}
				while (this.assetbundle == null && isLoadEntry) {
					yield return true;
				}
				if (isLoadDebugLog) {
					Debug.Log ("[isToLoadCoroutine] 重複待機 : 終 @{0}", name);
				}
			} else {
				isLoadEntry = true;
			}
		}

		mGUIMessage += string.Format("  1-2. check in entry ...{0}\n", name);

		// Evaluated once, after any wait, so the later branches all use the same answer.
		var isNewOrUpdate = isNewOrUpdateAsset ();

		mGUIMessage += string.Format("   1-3. check in entry 2 ...{0}\n", name);

		LoadAssetBundle.CreateRequestFromByte assetbundleCache = null;

		LoadAssetBundles_Containts gc = null;

		if (isLoadDebugLog) {
			Debug.Log ("<color=#9655FF>0. @ {0}, bundle: {1}, isNewOrUpdateAsset(): {2}</color>", this.name, this.assetbundle, isNewOrUpdate);
		}
		// A held bundle that is new or updated is unloaded and its cache deleted. assetbundleCache
		// stays null, so the code falls through to download or none.
		if (this.assetbundle) {
			if (isNewOrUpdate) {
				if (isLoadDebugLog) {
					Debug.Log ("<color=#9655FF>0. clear @ {0}, hash: {1}</color>", this.name, this.assetbundle.GetHashCode ());
				}
				this.UpdateCache (true);
				// UpdateCache clears isLoadEntry through reset_hundler, so it is set again to keep
				// other coroutines waiting.
				isLoadEntry = true;
			} else {
				if (isLoadDebugLog) {
					Debug.Log ("<color=#9655FF>0. cached @ {0}, hash: {1} , bundle: {2}</color>", this.name, this.assetbundle.GetHashCode (), this.assetbundle);
				}
				{
					gc = this.get_assetbundle_containts (true);
					var c = new LoadAssetBundle.CreateRequestFromByte{
						fromtype = LoaderSetting.instance.USING_ASSETBUNDLE_CREATEFROMTYPE,
						from = this.get_assetbundle_containts (true),
						order = LoadAssetBundle.CreateRequestFromByte.Order.usecache,
						assetBundle = this.assetbundle,
					};
					assetbundleCache = c;
				}
			}
		} else if (!this.isCacheAccesss) {
			if (isLoadDebugLog) {
				Debug.Log ("<color=#9655FF>1. !isCacheAccesss @ {0}</color>", this.name);
			}
		} else if (!isNewOrUpdate) {
			// Onetime bundles come from the local encrypted file with cache checking off; other
			// bundles come from the local cache.
			if( this.onetime && AssetBundleCacheIO.localEncExists (this)) {
				if (isLoadDebugLog) {
					Debug.Log ("<color=#9600FF>101. LoadFromLocalEnc... @ {0}</color>", this.name);
				}
				mGUIMessage += string.Format("    2-1. start LoadFromLocalEnc ...{0}\n", name);
				// Unloads any previous bundle before the local read.
				this.UpdateCache (false);
				isLoadEntry = true;
				gc = this.get_assetbundle_containts (false);
				gc.isCacheLoader = true;
				assetbundleCache = LoadAssetBundle.LoadFromLocalEnc (new WWWFactory (gc));
				while (!isDoneAndShowNowLoading (gc, assetbundleCache.isDone)) {
					yield return true;
				}
				mGUIMessage += string.Format("    2-2. end LoadFromLocalEnc ...{0}\n", name);
				if (isLoadDebugLog) {
					Debug.Log ("<color=#9600FF>102. LoadFromLocalEnc... {0} ...isDone</color>", this.name);
				}
			}else if(!this.onetime && AssetBundleCacheIO.cacheExists (this)) {
				mGUIMessage += string.Format("    3-1. start LoadFromLocalCache ...{0}\n", name);
				if (isLoadDebugLog) {
					Debug.Log ("<color=#9600FF>1. LoadFromLocalCache... @ {0} : ver.{1}</color>", this.name, version);
				}

				this.UpdateCache (false);
				isLoadEntry = true;
				gc = this.get_assetbundle_containts (true);
				gc.isCacheLoader = true;
				assetbundleCache = LoadAssetBundle.LoadFromLocalCache (new WWWFactory(gc));
				while (!isDoneAndShowNowLoading (gc, assetbundleCache.isDone)) {
					yield return true;
				}
				mGUIMessage += string.Format("    3-2. end LoadFromLocalCache ...{0}\n", name);
				if (isLoadDebugLog) {
					Debug.Log ("<color=#9600FF>2. LoadFromLocalCache... {0}/ assetbundle:{1} ...isDone</color>", this.name, assetbundleCache.assetBundle);
				}
			}
		}

		if (isLoadDebugLog) {
			Debug.Log ("<color=#ffff00>check...\nisNewOrUpdate: {0} \nisIfDownloadNotLoad: {1} \nisCacheAccesss: {2}</color>",
				isNewOrUpdate, isIfDownloadNotLoad, isCacheAccesss);
		}

		// Without cache access, an entry that is not new or updated is not loaded at all.
		if(!isCacheAccesss && !isNewOrUpdate){
			if (isLoadDebugLog) {
				Debug.Log ("<color=#9600FF>7. AssetBundle... : {0} ...having</color>", name);
			}
			this.isDownloaded = downloadType.none;
		}else if (assetbundleCache != null && assetbundleCache.assetBundle) {
			if (isLoadDebugLog) {
				Debug.Log ("<color=#9600FF>6. AssetBundle.Load : {0} ...OnCache @ {1}</color>", name, assetbundleCache.assetBundle);
			} 
			this.assetbundle = assetbundleCache.assetBundle;
			assetbundleCache.Dispose ();
			assetbundleCache = null;
			this.isDownloaded = downloadType.locaCache;
		}else if (!isOriginAccess){
			if (isLoadDebugLog) {
				Debug.Log ("<color=#FF00EA>3. missing asset cache @ {0}/ {1}</color>", name, GetHashCode ());
			}
			this.isDownloaded = downloadType.none;
		}else{
			mGUIMessage += string.Format("     4-1. start wwwfactory ...{0}\n", name);
			if (isLoadDebugLog) {
				Debug.Log ("<color=#FF00EA>4. AssetBundle.Load : {0} ...OnDownload</color>", name);
			}
			// Drops the cached save record so the next getSavedata searches the list again.
			_getSavedata = null;
				
			// This loader is added directly to caching_root and removed as a component, not as a
			// GameObject.
			var mainload = caching_root.gameObject.AddComponent( this.loader) as LoadAssetBundles_Containts;

			mainload.isCacheLoader = this.isBuiltinContains ();
			mainload.Load( this);
				
			while(!isDoneAndShowNowLoading( mainload, mainload.isLoaded ())){
				yield return true;
			}

			this.assetbundle = mainload.assetbundle.assetbundle;
			this.useType = AssetBundleDLFromXML.AssetBundleInfo.UseType.download;
			AssetBundleDLFromXML.instance.setToLoadList (this);
				
			GameObject.Destroy (mainload);

			mGUIMessage += string.Format("     4-9. end wwwfactory ...{0}\n", name);
			if (isLoadDebugLog) {
				Debug.Log ("<color=#FF00EA>5. AssetBundle.Load : {0} ...ok</color>", name);
			}
 
			this.isDownloaded = downloadType.download;


		}

		// gc is destroyed along with the GameObject created for it.
		if (gc) {
			GameObject.Destroy (gc.gameObject);
		}
		// Clearing isLoadEntry releases any coroutine waiting at the entry.
		lock (AssetBundleDLFromXML.ABundleHundlerLocker) {
			isLoadEntry = false;
		}
		if (isLoadDebugLog) {
			Debug.Log ("<color=#9600FF>9. AssetBundle... : {0} ...finish</color>", name);
		}
		mGUIMessage = null;
	}
	/// <summary>
	/// Waits the configured delay, then checks every frame until the loading window can be hidden.
	/// </summary>
	public static IEnumerator setActiveFalse()
	{
		yield return new WaitForSeconds (LoaderSetting.loader_remove_latetime);
		while (true) {
			if (hiddenLoadingWindow ()) {
				break;
			}
			yield return true;
		}
	}
	public static bool hiddenLoadingWindow (){
		if (isToActiveFalse ()) {
			DialogLoadingController.setActive (false, null);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Hiding is allowed once the reserved downloads are finished or another dialog is active.
	/// </summary>
	static bool isToActiveFalse()
	{
		return AssetBundleDLFromXML.instance.isFinish_DownloadReserveCollection () || DialogController.IsActiveDialog;
	}
	/// <summary>
	/// Acts only on the change to hidden and restarts the delayed hide coroutine on
	/// BackGroundFrame. If there is no frame, only the state changes.
	/// </summary>
	void information_hidden()
	{
		lock (lastInfoShowBoolHundle) {
			if (lastInfoShowBool == LastInfoShowBool.onFalse) {
				return;
			}
			lastInfoShowBool = LastInfoShowBool.onFalse;
			if (BackGroundFrame.getInstance () != null) {
				if (setActiveFalse_Last != null) {
					BackGroundFrame.getInstance ().StopCoroutine (setActiveFalse_Last);
				}
				setActiveFalse_Last = setActiveFalse ();
				BackGroundFrame.getInstance ().StartCoroutine (setActiveFalse_Last);
			}
		}
	}
	/// <summary>
	/// Marks the dialog as shown and then calls information_hidden, which schedules the delayed
	/// hide and leaves the state as hidden. The dialog is shown at once unless hiding is already
	/// allowed.
	/// </summary>
	void information(LoadAssetBundles_Containts hundle)
	{
		lock (lastInfoShowBoolHundle) {
			if (lastInfoShowBool == LastInfoShowBool.onTrue) {
				return;
			}
			lastInfoShowBool = LastInfoShowBool.onTrue;
		}
		information_hidden ();
		if (!isToActiveFalse ()) {
			DialogLoadingController.setActive (true, hundle);
		}
	}
	/// <summary>
	/// "value" stays "value"; CRC__ becomes "CRC_" followed by the platform name.
	/// </summary>
	string getAttributeKey(ASSETBUNDLE_DL_ATTRIBUTES key){
		return !key.ToString ().EndsWith ("__")?key.ToString():key.ToString().Replace ("__","_")+LoaderSetting_Method.getPlatformName ();
	}
	/// <summary>
	/// Returns null for both missing and empty attributes.
	/// </summary>
	string GetAttribute(XmlElement p,string keyword)
	{
		var r = p.GetAttribute (keyword);
		return r == null || r == string.Empty ? null : r;
	}
	#endregion

	#region Referense
	/// <summary>
	/// Created lazily, and created again after caching_root_remove.
	/// </summary>
	static GameObject _caching_root;
	public static GameObject caching_root
	{
		get{
			if (_caching_root == null) {
				_caching_root = new GameObject(":assetbundle_caching");
			}
			return _caching_root;
		}
	}
	public static void caching_root_remove()
	{
		GameObject.Destroy (_caching_root);
		_caching_root = null;
	}

	/// <summary>
	/// Saved record found by getSavedata; null means it has not been found yet.
	/// </summary>
	ABSettingFormat _getSavedata;

	public bool isLoginAtReady
	{
		get{
			return LoaderSetting.instance.ASSETBUNDLE_isLoginAtReady;
		}
	}


	public static bool isDownloadAll
	{
		get{
			return AssetBundleDLFromXML.isAllDownload;
		}
	}
	/// <summary>
	/// The numbers in a only mark which branch passed; any positive value returns true. When login
	/// is ready and the load type is UpdateAssetOnly, only isUpdateCheck is consulted.
	/// </summary>
	public bool isEntrieSafe()
	{
		int a = 0;
		if (this.isLoginAtReady) {
			if (this.checksetting_LoadType == IAssetBundleReloadSetting.loadType.UpdateAssetOnly) {
				if (this.isUpdateCheck ()) {
					a = 1;
				}
			} else if (isDownloadAll) {
				if (this.isNewOrUpdateAsset ()) {
					a = 2;
				}
			} else if (this.isUpdateCheck ()) {
				a = 11;
			} else if (this.isDownloadable ()) {
				a = 12;
			}
		} else {
			if (isDownloadAll) {
				if (this.isNewOrUpdateAsset ()) {
					a = 21;
				}
			} else if (this.isUpdateCheck ()) {
				a = 31;
			} else if (this.isDownloadable ()) {
				a = 32;
			}
		}
		return a > 0;
	}
	/// <summary>
	/// When login is ready, a missing saved record counts as no update; otherwise it counts as new.
	/// </summary>
	public bool isUpdateCheck()
	{
		var save = getSavedata ();
		int n = 0;
		if (this.isLoginAtReady) {
			if (this.isUpdateAsset ()) {
				n = 2;
			}
		} else {
			if (isNewOrUpdateAsset ()) {
				n = 2;
			}
		}
		return n > 0;
	}
	/// <summary>
	/// FactoryAsset access is always downloadable; the other load types need their matching update
	/// check.
	/// </summary>
	public bool isDownloadable()
	{
		var save = getSavedata ();
		int n = 0;
		if (this.checksetting_AccessFrom == IAssetBundleReloadSetting.accessFrom.FactoryAsset){
			n = 2;
		} else if (this.checksetting_LoadType == IAssetBundleReloadSetting.loadType.AllReloadAsset && isNewOrUpdateAsset ()) {
			n = 3;
		} else if (this.checksetting_LoadType == IAssetBundleReloadSetting.loadType.UpdateAssetOnly && isUpdateAsset ()) {
			n = 4;
		}
		if (this.isLoginAtReady) {
		}
		return n > 0;
	}
	public bool IfDownloadNotLoad(){
		return this.checksetting_LoadType == IAssetBundleReloadSetting.loadType.UpdateAssetOnly;
	}
	/// <summary>
	/// No saved record gives false here, while isNewOrUpdateAsset gives true.
	/// </summary>
	bool isUpdateAsset(){
		ABSettingFormat save = getSavedata();
		if (save == null) {
			return false;
		}
		return isToLoad (save);
	}
	bool isNewOrUpdateAsset(){
		ABSettingFormat save = getSavedata();
		if (save == null) {
			return true;
		}
		return isToLoad (save);
	}
	bool isPreload()
	{
		return name == LoaderSetting.instance.setting_AssetBundleFilename.preload_asset;
	}
	public bool isBuiltinContains()
	{
		return fromindex == LoaderSetting.assetbundle_content_builtinid;
	}
	/// <summary>
	/// Caches the first record whose name matches; if none matches, it returns null and searches
	/// again on the next call.
	/// </summary>
	public ABSettingFormat getSavedata()
	{
		if (this._getSavedata == null) {
			SaveGameList<ABSettingFormat,ABSettingSaveJsonData> saveHundle = this.saveHundle;
			if( saveHundle != null && saveHundle.list.Where( c=>c.name == name).Count() > 0){
				foreach (var c in saveHundle.list.Where( c=>c.name == name)) {
					this._getSavedata = c;
					return this._getSavedata;
				}
			}
		}
		return this._getSavedata;
	}
	/// <summary>
	/// Null when no AssetBundleDLFromXML instance exists.
	/// </summary>
	private SaveGameList<ABSettingFormat,ABSettingSaveJsonData> saveHundle
	{
		get {
			return AssetBundleDLFromXML.instance == null?null:AssetBundleDLFromXML.instance.SaveDataOfAssetBundleHistory;
		}
	}
	public enum AddType{
		none,
		isToLoadCoroutine_Ready,
		isToLoadCoroutine_ResultGet,
		unsaveHundle,

	}

	public enum downloadType{
		none,
		missing,
		download,
		locaCache,
	} 
	#endregion
}
