/*
 * Loads asset bundles from an XML bundle list through singleton loader components, and also clears
 * the bundle cache. A static entry point such as Reload or Ready passes an
 * IAssetBundleReloadSetting to UtilityAssetBundleLoading.Reload<T>. That method recreates the T
 * instance, appends the caller's callback to OnFinishConfigureAction and installs AddPreAction. On
 * the first AutoComponentPreActionFinished call after that, AddPreAction stores the setting and
 * starts the XML load, and startDownload queues download.get. The get callback then runs
 * loadFinish, which sets isLoadedOfAllAssets and invokes the finish callbacks. CleanCache runs its
 * own chain: clear the cache directory, delete the saved metadata, reboot, run Caching.CleanCache,
 * then wait for Caching.ready.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Asset bundle collection.
/// </summary>
public class AssetBundleLoading : IAssetBundleDL<AssetBundleLoading>
{
	public bool isSetCurrent_AssetBundleList_NameString;

	/// <summary>
	/// Editor menu entry that runs Reload, which means a server-side list with the default
	/// AllReloadAsset type.
	/// </summary>
	[ContextMenu("Assetbundle.Reload")]
	void OnEditorReload() { // for editor
		Reload(
			() => { Debug.Log("execute reload ! "); } // load asset
		);
	}

	/// <summary>
	/// Helper for Load form xml
	/// </summary>
	protected override string content_id()
	{
		// This id is what startDownload passes to download.get as the XML helper id.
		return LoaderSetting.assetbundle_content_id;
	}

	protected override void loadFinish()
	{
		// Runs before base.loadFinish, so the storage check happens before isLoadedOfAllAssets is
		// set and before the OnFinishConfigureAction callbacks run.
		APEvent_Lobby_Other.CheckStorageCapacity();
		base.loadFinish();
	}

	public override void AutoComponentPreAction()
	{ 
		// 何かあれば。
		base.AutoComponentPreAction();
	}

	public override bool AutoComponentPreActionFinished()
	{
		return base.AutoComponentPreActionFinished();
	}

	/* for outside API */
	public static void StartPreload( System.Action act )
	{
		// Two stages: ReadyLocal first loads only the local list (fromServer false,
		// ListDownloadOnly), and its callback then loads the single preload bundle key, after
		// which act runs.
		IAssetBundleDL<AssetBundleLoading>.ReadyLocal(
			()=>{ 
				AssetBundleDLFromXML.LoadFromKeys(
					new string[]{ asset_preload }, 
					act, 
					false,
					true
				);
			}
		);
	}

	/// <summary>
	/// Name of the preload bundle, read from the loader settings on each access.
	/// </summary>
	public static string asset_preload
	{
		get { return LoaderSetting.instance.setting_AssetBundleFilename.preload_asset; }
	}

}


/// <summary>
/// Tutorial loader that uses the builtin content id and a fixed Common category, so its list does
/// not depend on the current list setting.
/// </summary>
public class AssetBundleTutorialLoading : IAssetBundleDL<AssetBundleTutorialLoading>
{ 

	[ContextMenu("Assetbundle.Reload")]
	void OnEditorReload() { // for editor
		Reload(
			() => { Debug.Log("execute reload ! "); } // load asset
			);
	}

	public override bool view_information()
	{ 
		// Returns false when no DialogLoadingController instance exists; the result becomes
		// LoadSetting.isShowGauge in Reload<T>.
		return DialogLoadingController.getInstance() ? DialogLoadingController.getInstance().isAllDownload : false;
	}	

	protected override string content_id()
	{
		return LoaderSetting.assetbundle_content_builtinid;
	}

	public override string getCategory()
	{ 
		// Always returns the enum name of Common, overriding the flag-based choice in the base
		// getCategory.
		return LoaderSetting.AssetBundleListNameType.Common.ToString();
	}

	protected override void loadFinish()
	{
		base.loadFinish();
	}
}

/// <summary>
/// Plain location with a null component name and an empty message table, the same defaults
/// IAssetBundleDL uses.
/// </summary>
public class AssetBundleWaiting : LocationDefault<AssetBundleWaiting>
{
	public override string AutoComponentName()
	{
		return null;
	}

	public override void setMessageTable()
	{

	}
}


public abstract class IAssetBundleDL<T> : LocationDefault<T> where T:class
{
	public bool UpdateOnAssetBundle;
	/// <summary>
	/// Assigned inside AddPreAction and handed to download.get.
	/// </summary>
	public IAssetBundleReloadSetting LoadSetting;

	/// <summary>
	/// Makes AddPreAction and startDownload run at most once per instance; Reload&lt;T&gt; creates
	/// a fresh instance, so each reload starts with this false.
	/// </summary>
	bool isAddPreActionCalled;
	public System.Action AddPreAction;
	/// <summary>
	/// Starts as a no-op so loadFinish can invoke it without a null check; Reload&lt;T&gt; appends
	/// the caller's callback with +=.
	/// </summary>
	public System.Action OnFinishConfigureAction = () => {} ;
	public AssetBundleDLFromXML download;
	/// <summary>
	/// Set only by loadFinish and read by the static isFinish, which reports true when no instance
	/// exists.
	/// </summary>
	public bool isLoadedOfAllAssets;
#region virtual

	/// <summary>
	/// Helper for Load form xml.
	/// </summary>
	protected abstract string content_id();

	public virtual bool view_information()
	{
		// The default shows the gauge; subclasses may override.
		return true;
	}


	/// <summary>
	/// For reserve AssetBundle Reading 1
	/// </summary>
	public override string AutoComponentName()
	{
		return null;
	}

	/// <summary>
	/// For reserve AssetBundle Reading
	/// </summary>
	public override void setMessageTable()
	{
	}

	public virtual string getCategory()
	{ 
		// Uses the string list name when isUse_Current_AssetBundleList_NameString is set,
		// otherwise the enum name of Current_AssetBundleList_Name; the result goes to LoadXml.
		return LoaderSetting.instance.isUse_Current_AssetBundleList_NameString ?  LoaderSetting.instance.Current_AssetBundleList_NameString : LoaderSetting.instance.Current_AssetBundleList_Name.ToString(); 
	}

	/// <summary>
	/// Load precondition.
	/// when finished in thie, start targeting asset loading. 
	/// </summary>
	public override bool AutoComponentPreActionFinished()
	{
		// pre-action of loading information
		if( AddPreAction == null  )
			return false;

		// Call sequence: while AddPreAction is null the result is false; the first call after
		// Reload<T> sets it runs AddPreAction and startDownload and still returns false; every
		// later call defers to the base.
		if( ! isAddPreActionCalled )
		{
			isAddPreActionCalled = true;
			// add assets before finished at loadFinish
			AddPreAction();
			startDownload();
			return false;
		}

		return base.AutoComponentPreActionFinished();
	}

	/// <summary>
	/// Starts the download.
	/// </summary>
	void startDownload()
	{ 
		// Wraps download.get in a closure and queues it with a queue id from this instance's hash
		// code, with download.isLoaded() as the queue condition; download must already be assigned
		// by AddPreAction, which is why startDownload runs after it.
		Debug.LogWarning( "<color=#ff0000>IAssetBundleDL.startDownload * * * * * * * * * * * *</color>\n{0} , {1} , {2}", typeof(T), getCategory(), Account.IsTutorial );
		// var definition : start downloading Assetbundle
		System.Action startBeforeDownload = () => {
			if( UtilityAssetBundleLoading.develop )
				Debug.Log( "* * * * * * {0} / isTUtorial: {1} ...callback of AssetBundleLoading.AutoComponentPreAction() * * * * * *", typeof(T), Account.IsTutorial  );

			download.get(
				() => {
					// loadFinish, and the finish callbacks inside it, run before maskEnable is
					// switched back on.
					loadFinish();
					LoadBase.maskEnable = true;
				}, //  callback
				content_id(), // Helper for Load form xml
				LoaderSetting.assetbundle_node,  // XML node
				LoadSetting
				); // define assetdownload reload

		};

		// give loading que
		QueboxCollection.createQueboxAndAddQue(
			this.GetHashCode().ToString(), // que id
			() => { var c = true; return download.isLoaded() == c; }, // que condition of que id
			startBeforeDownload
			);
	}

	/// <summary>
	/// Loads the finish.
	/// </summary>
	protected virtual void loadFinish()
	{
		// Set before the callbacks so that isFinish already reads true inside them.
		isLoadedOfAllAssets = true;
		Debug.Log( "finished of AssetBundleDLFromXML {0}", content_id() );
		OnFinishConfigureAction();
	}
#endregion
	// about AssetBundle
	public static bool isFinish { get { return( LocationEntityBase<T>.getInstance() != null ? ( LocationEntityBase<T>.getInstance() as IAssetBundleDL<T> ).isLoadedOfAllAssets : true );  } }

	/// <summary>
	/// Reloads the AssetBundle
	/// Filename = LoaderSetting.instance.assetbundle_node + _multibyte_content_id
	/// </summary>
	public static void Reload( System.Action cb, System.Action er=null ) // load asset
	{
		// The five entry points differ only in the setting: Reload uses server and AllReloadAsset,
		// Ready uses server and ListDownloadOnly, UpdateAndReady uses server and UpdateAssetOnly,
		// ReadyLocal uses local and ListDownloadOnly, and ReloadLocal uses local and
		// AllReloadAsset.
		UtilityAssetBundleLoading.Reload<T>(
			cb,
			er,
			new IAssetBundleReloadSetting(true)
		);
	}

	public static void Ready( System.Action cb, System.Action er=null ) // for Define , not/load asset
	{
		UtilityAssetBundleLoading.Reload<T>(
			cb,
			er,
			new IAssetBundleReloadSetting(
				true,
				IAssetBundleReloadSetting.loadType.ListDownloadOnly
			)
		);

	}

	public static void UpdateAndReady( System.Action cb, System.Action er=null ) // for Define , not/load asset
	{ 
		UtilityAssetBundleLoading.Reload<T>(
			cb,
			er,
			new IAssetBundleReloadSetting(
				true,
				IAssetBundleReloadSetting.loadType.UpdateAssetOnly
		      )
		);
	}

	public static void ReadyLocal( System.Action cb, System.Action er=null )
	{ 
		UtilityAssetBundleLoading.Reload<T>(
			cb,
			er,
			new IAssetBundleReloadSetting(
				false,
				IAssetBundleReloadSetting.loadType.ListDownloadOnly
			)
		);
	}

	public static void ReloadLocal( System.Action cb, System.Action er=null )
	{
		UtilityAssetBundleLoading.Reload<T>(
			cb,
			er,
			new IAssetBundleReloadSetting(
				false
			)
		);
	}

}

/// <summary>
/// Setting.
/// </summary>
[System.Serializable]
public class IAssetBundleReloadSetting
{
	public enum loadType{ 
		AllReloadAsset,
		UpdateAssetOnly,
		ListDownloadOnly
	};
	public loadType type;
	/// <summary>
	/// The constructor always overwrites this with its f argument.
	/// </summary>
	public bool fromServer = true; // don't forget!

	public enum accessFrom{ DownloadList, FactoryAsset };
	public accessFrom access;
	public bool isOriginAccess = true;
	public bool isCacheAccesss = true;
	public List<string> names = new List<string>();
	/// <summary>
	/// Filled from view_information when AddPreAction runs.
	/// </summary>
	public bool isShowGauge;
	public Dictionary<string, ABundleHundler> entries = new Dictionary<string, ABundleHundler>();
	public List<ABundleHundler> fromxml = new List<ABundleHundler>();
	public System.Action<ABundleHundler, AssetBundleDLFromXML.AddDownloadType> AddList;

	public System.Action callback;

	public bool isReady;
	public bool isStarted;
	public bool isLoaded;

	/// <summary>
	/// With no arguments this gives a server load with AllReloadAsset; cache access is turned off
	/// whenever ASSETBUNDLE_isLoginAtReady is false.
	/// </summary>
	public IAssetBundleReloadSetting( bool f = true, loadType isload=loadType.AllReloadAsset )
	{ 
		fromServer = f;
		type = isload;
		if( ! LoaderSetting.instance.ASSETBUNDLE_isLoginAtReady )
		{
			isCacheAccesss = false;
		}
	}

}

public static class UtilityAssetBundleLoading
{
	/// <summary>
	/// True from the start of CleanCache until the cache-ready callback finishes.
	/// </summary>
	public static bool isCleanCache;
	static float clearcache_sleeptime;
	/// <summary>
	/// checkCacheReady resets its countdown to this value of 1.5 seconds on every run.
	/// </summary>
	static float clearcache_sleeptime_default = 1.5f;
	/// <summary>
	/// Gates the verbose logs in this class and in IAssetBundleDL.
	/// </summary>
	public static bool develop{ get{ return LoaderSetting.instance.Debug_LoadStreaming; } }


	public static void CleanCache()
	{
		isCleanCache = true;

		// for lock
		LoadBase.isLoadingObjectHiddenList.Clear(); // lock off almost. default type 
		// This lock uses the key "CleanCache" and is released with the same key only after
		// Caching.ready, at the end of the chain.
		LoadBase.isLoading( true, "CleanCache" );

		// must be start co-routine
		BackGroundFrame inui = LocationEntityBase<BackGroundFrame>.getInstance();

		// Runs only after the cache directory is cleared; it deletes the saved metadata, then
		// hands the reboot action to OnBoot.Reboot.
		System.Action onceSaveClean = () =>
		{
			// remove matadata ( not data )
			SaveGameList<ABSettingFormat, ABSettingSaveJsonData>.Delete();
			System.Action<System.Action> reboot = ( exec ) =>
			{
				Debug.Log( "CleanCache.callback" );
				// This method clears Unity's web cache and deletes all temporary downloads.
				Caching.CleanCache();
				
				// after finished, do start once again
				System.Action nnnn = () =>
				{ 
					Debug.Log( "finished Caching.CleanCache()"  );
					// callback
					exec();
					// lock off !
					LoadBase.isLoading( false, "CleanCache" );
					isCleanCache = false;
				};

				// The countdown coroutine runs on the OnBoot object; after it, exec runs, the lock
				// is released and isCleanCache is cleared.
				boot.StartCoroutine( checkCacheReady( nnnn ) );
			};

			boot.Reboot( reboot );
		};
		// A static class cannot run coroutines, so the chain is started on the BackGroundFrame
		// instance.
		inui.StartCoroutine( ClearNowCheck( onceSaveClean ) );
	}

	static IEnumerator ClearNowCheck( System.Action callback )
	{
		AssetBundleCacheIO.ClearNow( true );
		// Yields one frame at a time until the directory is reported cleared, then runs the
		// callback.
		while( ! AssetBundleCacheIO.isDirectoryCreard() ){ 
			yield return true;
		}
		callback();
		yield break;
	}

	/// <summary>
	/// Searches the scene on every access, so both uses in CleanCache perform their own lookup.
	/// </summary>
	static OnBoot boot{ get { return UnityEngine.Object.FindObjectOfType<OnBoot>(); } }
	static IEnumerator checkCacheReady( System.Action callback )
	{
		clearcache_sleeptime = clearcache_sleeptime_default;

		while(true)		
		{
			// Both conditions are required: for example, at 60 fps the countdown of 1.5 seconds
			// runs out after about 90 frames, but if Caching.ready is still false the loop keeps
			// waiting.
			if( ( clearcache_sleeptime -= Time.deltaTime ) < 0.0f && Caching.ready ) 
			{
				callback();
				yield break;
			}
			yield return true;
		}
	}

	public static void ClearLocation()
	{
		// Clears only the AssetBundleLoading location, not the tutorial loader.
		LocationEntityBase<AssetBundleLoading>.ClearLocation();
	}

	/// <summary>
	/// Reload the specified callback and error.
	/// + backgroundFrame + BackgroundFrameAssetBundleLoading
	/// </summary>
	public static void ReloadAtDefaultOrTutorial( System.Action callback, System.Action error=null )
	{
		// This and the next two helpers always delegate to AssetBundleLoading, never to
		// AssetBundleTutorialLoading.
		AssetBundleLoading.Reload( callback, error );
	}

	public static void ReadyAtDefaultOrTutorial( System.Action callback, System.Action error=null )
	{
		AssetBundleLoading.Ready( callback, error );
	}

	public static void UpdateAndReadyAtDefaultOrTutorial( System.Action callback, System.Action error=null )
	{
		AssetBundleLoading.UpdateAndReady( callback, error );
	}


	/// <summary>
	/// Final Reload.
	/// </summary>
	/// <param name="cb">Cb.</param>
	/// <param name="setting">Setting.</param>
	///  this func T 
	public static void Reload<T>(System.Action cb, System.Action OnMissingConfig, IAssetBundleReloadSetting setting ) where T : class
	{
		if( develop ){ 
			Debug.Log( "call Reload @ {0}/ isLoadAsset :{1}, fromServer: {2}", typeof(T), setting.type, setting.fromServer );
		}

		System.Action OnLoadedConfig = null;
		if( OnLoadedConfig == null )
			OnLoadedConfig = () => {};
		if( OnMissingConfig == null )
			OnMissingConfig = () => {};

		OnLoadedConfig += () => { if( develop ){ Debug.Log (".OnLoadedConfig @ {0}", typeof(T) ); } };
		OnMissingConfig += () => { if( develop ){ Debug.LogError( ".OnMissingConfig @ {0}", typeof(T) ); } };

		// create asset controller 
		LocationEntityBase<T>.ClearLocation();
		// ClearLocation just before this means the new instance starts without the previous
		// instance's callbacks, download or flags.
		IAssetBundleDL<T> instance = LocationEntityBase<T>.LoadLocation(()=>{ }) as IAssetBundleDL<T>;
		instance.OnFinishConfigureAction += cb;
		// Deferred work: it runs only from the first AutoComponentPreActionFinished call, not
		// here.
		instance.AddPreAction = () =>
		{ 
			instance.LoadSetting = setting;
			instance.LoadSetting.isShowGauge = instance.view_information();
			Debug.Log( "********* instance.download {0}, {1}",typeof(T), AssetBundleDLFromXML.getController( typeof(T) ) );
			instance.download = AssetBundleDLFromXML.getController( typeof(T) );
			// The XML comes from the server only when the setting asks for it and
			// IS_RELEASE_BUNDLE is true; otherwise it loads locally.
			instance.download.LoadXml( setting.fromServer && LoaderSetting_Method.IS_RELEASE_BUNDLE, instance.getCategory(), OnLoadedConfig, OnMissingConfig );
		};

	}

	public static void BackgroundLoadFromCache( System.Action entried, System.Action precallback, System.Action callback )
	{
		LocationEntityBase<BootAssetManager>.ClearLocation();
		BootAssetManager b = LocationEntityBase<BootAssetManager>.LoadLocation(()=>{ });
		// Method groups are assigned rather than called, so the name lists are built only when
		// BootAssetManager invokes them.
		b.preloadlist = AssetBundleCollectionOnPreload;
		b.assetlist = AssetBundleCollectionOnBoot;
		b.OnAssetEntried = entried;
		b.OnPreFinished = precallback;
		b.OnFinished = callback;
		b.Execute();
	}
	
	public static string[] AssetBundleCollectionOnPreload()
	{
		ABundleHundler[] h =  AssetBundleDLFromXML.getAssetOnPreload();
		return h.Select( c => c.name ).ToArray();
	}

	public static string[] AssetBundleCollectionOnBoot()
	{
		// Builtin-asset mode uses the tutorial boot-frame list; otherwise the normal boot-frame
		// list is used.
		if( LoaderSetting_Method.isUseBuiltinAssets() )
		{
			ABundleHundler[] h =  AssetBundleDLFromXML.getAssetOnBootFrame_Tutorial();
			return h.Select( c => c.name ).ToArray();
		}else{
			ABundleHundler[] h =  AssetBundleDLFromXML.getAssetOnBootFrame();
			return h.Select( c => c.name ).ToArray();
		}
	}
}
