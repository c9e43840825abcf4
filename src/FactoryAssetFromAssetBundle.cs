/*
 * Loads assets of type T from downloaded asset bundles, reusing and filling the shared
 * PrefabCollection cache. loadAsync is a coroutine that first checks the cache; otherwise it waits
 * for or triggers the bundle download through AssetBundleDLFromXML, then drives resourceLoadAsync,
 * which retries and may request a reboot. The fields isLoaded, error and waiting report the state
 * to callers that poll the instance. The static Load wraps loadAsync for callers that want a
 * callback, while the two load methods read a bundle synchronously.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class FactoryAssetFromAssetBundle<T> where T: class{

	/// <summary>
	/// Static field, so there is one lock object per closed type T, shared by every loader of that
	/// type.
	/// </summary>
	static object hundler = new object();

	/// <summary>
	/// Runs loadAsync on the BackGroundFrame instance's coroutine runner with instantiate and
	/// showinfo on, and polls the loader until isLoaded is set. It then passes LoadAsyncResult cast
	/// to T, which is null when loading failed or the resource name was empty.
	/// </summary>
	public static IEnumerator Load(string bundlename, string prefabname, Action<T> result){
		var loader = new FactoryAssetFromAssetBundle<T>();
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(loader.loadAsync(bundlename, prefabname, true, true));
		var loop = new TryLoop().setMethod(()=>!loader.isLoaded);
		while(loop.Next()){ yield return true; }
		result(loader.LoadAsyncResult as T);
	}
	/// <summary>
	/// When set, a fresh (non-cached) load of a non-AudioClip resource ends by passing the bundle
	/// to AssetBundleDLFromXML.IfOnetimeIsUnload.
	/// </summary>
	public bool ifOnetimeToUnload = true;

	/// <summary>
	/// The asset as read from the bundle (the UIAtlas component for atlas loaders), kept beside
	/// LoadAsyncResult, which holds a clone or the UnInstantiate result.
	/// </summary>
	public UnityEngine.Object LoadAsyncResultOriginAsset;
	public T LoadAsyncResult {get;set;}
	public string error;
	/// <summary>
	/// Holds a code naming the wait currently in progress; setLoaded clears it.
	/// </summary>
	public string waiting;
	public bool isLoaded {get;set;}
	public string mBundle;
	public string mResource;
	private float progress_max {get{ return 1.0f; }}
	private float progress {get;set;}
	public PrefabCollection prefabcollection;
	/// <summary>
	/// Set once a null result has queued a bundle reload, so a later success is logged as a retry.
	/// </summary>
	public bool isRetory = false;
	/// <summary>
	/// Extra attempts resourceLoadAsync makes after a failed request; with the default of zero, the
	/// first failure ends it.
	/// </summary>
	public int retry_max_count;
	/// <summary>
	/// Returns false instead of failing when the downloader, the path or the bundle table is
	/// missing; otherwise it asks the loaded bundle directly.
	/// </summary>
	public bool Contains(string name, string path){
		if(AssetBundleDLFromXML.instance == null){
			Debug.LogWarning("Missing asset of check Contains! \n ...{0},  {1}", name, path);
			return false;
		}
		if(string.IsNullOrEmpty(path)){ return false; }
		AssetBundle tb = AssetBundleDLFromXML.instance.table(name);
		if(tb == null){
			Debug.LogWarning("Missing asset table!\n ...{0}", name);
			return false;
		}
		return tb.Contains(path);
	}

	/// <summary>
	/// A bundle unknown to AssetBundleDLFromXML.Exists completes at once with a null result and
	/// still calls resultaction. Otherwise loadAsync runs inline with ifExists set, so resultaction
	/// also fires on its missing-resource error.
	/// </summary>
	public IEnumerator loadAsyncIfExists(string bundle, string resource, bool instantiate = true, bool showinfo = true, Action<FactoryAssetFromAssetBundle<T>> resultaction = null){
		if(AssetBundleDLFromXML.Exists(bundle)){
			var loader = loadAsync(bundle, resource, instantiate, showinfo, resultaction, true);
			while(loader.MoveNext()){ yield return true; }
		}else{
			setLoaded();
			if(resultaction != null){ resultaction(this); }
		}
	}

	public IEnumerator loadAsync(string bundle, string resource, bool instantiate = true, bool showinfo = true, Action<FactoryAssetFromAssetBundle<T>> resultaction = null, bool ifExists = false){

		mBundle = bundle;
		mResource = resource;
		// Each yield break below calls setLoaded first, which makes the matching false call.
		LoadBase.isLoadingHidden(true, this);

		isLoaded = false;
		// These lambdas re-read AssetBundleDLFromXML.instance on every call, so the wait loops
		// below see a bundle table that appears after this point.
		Func<ABundleHundler> getHundle = ()=>{ return AssetBundleDLFromXML.instance != null ? AssetBundleDLFromXML.instance.hundle(bundle) : null; };
		Func<AssetBundle> getAsset = ()=>{ return AssetBundleDLFromXML.instance != null ? AssetBundleDLFromXML.instance.table(bundle) : null; };
		Func<bool> isReserve = ()=>{ return AssetBundleDLFromXML.instance != null && AssetBundleDLFromXML.instance.isLoadEntry(bundle); };
		Func<bool> isMissing = ()=>{ return getAsset() == null; };
		Func<bool> isError = ()=>{ return getHundle() == null || getHundle().isError; };

		prefabcollection = PrefabCollection.getInstance();
		UnityEngine.Object cachePrefab = null;

		// Looks up the cache by bundle and unfiltered resource name; returns null when there is no
		// collection or no entry.
		Func<string, string, UnityEngine.Object> getPrefabCollection = (b,r)=>{
			if(prefabcollection && prefabcollection.ContaintsKey(b, r)){
				return prefabcollection.GetPrefab(b, r).prefab;
			}
			return null;
		};

		// A cached asset skips every wait and download below.
		if((cachePrefab = getPrefabCollection(bundle, resource)) != null){

		}else{

			if(AssetBundleDLFromXML.instance == null){
				Debug.Log("Missing asset! \n ...{0},  {1}", bundle, resource);
				error = string.Format("Missing asset! @a\n ...{0},  {1}", bundle, resource);
				setLoaded();
				yield break;
			}

			// First branch: the bundle is already queued and this resource is reserved (see
			// AddReserve below), so wait until it shows up in the collection. An empty resource
			// name skips the wait.
			if(isReserve() && prefabcollection && prefabcollection.isReserve(bundle, resource) && PrefabCollection.isCollectable<GameObject>(bundle, resource)){
				if(!string.IsNullOrEmpty(resource)){ while(!prefabcollection.ContaintsKey(bundle, resource)){ waiting = "001-001"; yield return true; } }
			}else if(isReserve() && !PrefabCollection.isCollectable<GameObject>(bundle, resource)){
				while(isMissing()){ waiting = "001-002"; yield return true; }	// wait.
				if(!string.IsNullOrEmpty(resource) && !getAsset().Contains(resource)){
					Debug.LogWarning("Missing asset! \n ...{0}: {1} / {2}: {3}", bundle, getAsset(), resource, isMissing() ? "empty" : getAsset().Contains(resource).ToString() );
					error = string.Format("Missing asset! @b\n ...{0},  {1}", bundle, resource); setLoaded(); yield break;
				}
			}else{
				// Third branch: nothing is queued, so start the download only if the table is
				// absent, then wait and confirm as above.
				if(isMissing()){
					AssetBundleDLFromXML.LoadFromKeys(new string[]{bundle}, ()=>{}, showinfo);
					while(isMissing()){ waiting = "001-003"; yield return true; }	// wait.
					if(!string.IsNullOrEmpty(resource) && !getAsset().Contains(resource)){
						Debug.LogWarning("Missing asset! \n ...{0}: {1} / {2}: {3}", bundle, getAsset(), resource, isMissing() ? "empty" : getAsset().Contains(resource).ToString() );
						error = string.Format("Missing asset! @c\n ...{0},  {1}", bundle, resource); setLoaded(); yield break;
					}
				}
			}
		}
		// Read the cache again, since the first branch's wait or another loader may have filled
		// it.
		cachePrefab = getPrefabCollection(bundle, resource);

		waiting = "001-004";
		// An empty name still gets here after the bundle waits above, so the call ends with the
		// bundle present and LoadAsyncResult null.
		if(string.IsNullOrEmpty(resource)){
			Debug.Log("resource IsNullOrEmpty ...{0},{1},{2}", resource, bundle, typeof(T)); setLoaded(); yield break;
		}
		if(cachePrefab != null){

			// With instantiate false the result is PrefabCollection.UnInstantiate's output; with
			// true it is a new clone of the cached asset.
			LoadAsyncResult = !instantiate ? (UnInstantiate<T>(cachePrefab)) : (UnityEngine.Object.Instantiate(cachePrefab) as T);
		}else{
			lock(hundler){
				while(true){
					// Each pass waits for the table first, which also covers a retry where a
					// reload was queued and the table is gone.
					while(isMissing()){ waiting = "002-001"; yield return true; }	// wait.
					// Marks the pair as reserved, so later loaders for it take the first branch
					// above and wait instead of loading it again.
					if(prefabcollection && PrefabCollection.isCollectable<GameObject>(bundle, resource)){ prefabcollection.AddReserve(bundle, resource); }

					AssetBundle asset = getAsset();
					if(asset){
						if(!string.IsNullOrEmpty(resource) && asset.Contains(resource)){
							var resource_loader = resourceLoadAsync(asset, bundle, resource, instantiate);
							while(resource_loader.MoveNext()){ waiting = "002-002"; yield return true; }
						}else{
							Debug.LogError("Missing asset! \n ...{0}: {1} / {2}: {3}", bundle, asset, resource, isMissing() ? "empty" : asset.Contains(resource).ToString() );
							error = string.Format("Missing asset! @e\n ...{0},  {1}", bundle, resource); setLoaded();
							// Only loadAsyncIfExists callers get the callback here; other callers
							// see error and isLoaded.
							if(ifExists && resultaction != null){ resultaction(this); }
							yield break;
						}
					}
					if(LoadAsyncResult != null){
						if(isRetory){ Debug.LogWarning("**************** Result Resource Retory Success... {0} @ {1}", bundle, resource); }
						break; 
					}
					Debug.LogWarning("**************** Result Resource is null !  to Retring...\n bundle : {0} / resource: {1} \n instantiate: {2} / LoadAsyncResult: {3} / LoadAsyncResultOriginAsset: {4}", bundle, resource, instantiate, LoadAsyncResult, LoadAsyncResultOriginAsset);
					// A null result with a missing table, or with a resource the table holds,
					// queues the bundle for reload. There is at most one entry per bundle name,
					// and the loop tries again on the next frame.
					if(!asset || asset.Contains(resource)){
						isRetory = true;
						if(AssetBundleDLFromXML.instance.ReloadAssetBundleEntiry
							.Where((AssetBundleDLFromXML.ReloadEntryData c)=>{ return c.name == bundle; })
							.Count() == 0){
							AssetBundleDLFromXML.instance.ReloadAssetBundleEntiry.Add( new AssetBundleDLFromXML.ReloadEntryData{ name = bundle, showinfo = showinfo } );
						}
						Debug.LogWarning("....to Retry Load Bundle:  {0} @ {1}", bundle, resource);
					}

					yield return true;
				}
				// Runs only after a fresh load, never after a cache hit. The handle's onetime
				// value is copied into isOnetimeLoaded before the unload check.
				if(ifOnetimeToUnload && typeof(T) != typeof(AudioClip)){
					getHundle().isOnetimeLoaded = getHundle().onetime;
					AssetBundleDLFromXML.IfOnetimeIsUnload(bundle);
				}
			}
		}

		setLoaded();
		if(resultaction != null){ resultaction(this); }
	}

	/// <summary>
	/// Final step of every finished load: polling callers see isLoaded, the wait code is cleared
	/// and the LoadBase registration from loadAsync is undone.
	/// </summary>
	private void setLoaded(){
		isLoaded = true;
		waiting = null;
		LoadBase.isLoadingHidden(false, this);
	}

	/// <summary>
	/// Adds the file extension for prefab-backed types. For a T of GameObject, MonoBehaviour or
	/// UIAtlas, "ui/button" becomes "ui/button.prefab"; AudioClip and other types keep the name.
	/// </summary>
	static void resourceNameFilter(ref string resource){
		if(typeof(T) == typeof(GameObject)){ resource = resource + ".prefab"; }
		else if(typeof(T) == typeof(AudioClip)){ resource = resource + ""; }
		else if(typeof(T) == typeof(MonoBehaviour)){ resource = resource + ".prefab"; }
		else if(typeof(T) == typeof(UIAtlas)){ resource = resource + ".prefab"; }
	}

	private IEnumerator resourceLoadAsync(AssetBundle table, string bundle, string resource, bool instantiate){
		int retry_count = 0;
		// The cache key keeps the name from before the suffix is added.
		string collectionName = resource;
		resourceNameFilter(ref resource);

		while(true){
			// An atlas lives on a prefab, so UIAtlas loaders request a GameObject and take its
			// component afterwards.
			AssetBundleRequest request = table.LoadAssetAsync(resource, typeof(T)!=typeof(UIAtlas)?typeof(T):typeof(GameObject));
			if(request == null){
				Debug.LogWarning("Missing asset request!\n ...{0},{1}", resource, typeof(T));
				error = string.Format("Missing asset request! \n ...{0},  {1}", bundle, typeof(T));
				yield break;
			}

			int isDone = 0;
			int done_timeout = 10;
			bool isSuccessed = false;
			// Success needs the table still alive, the request done and a non-null asset.
			Func<bool> isFinish = ()=>{ return table && request.isDone && request.asset; };
			while(true){
				try{
					// A gone table, the Debug_Excep_FACTORYPREFAB setting or an exception leaves
					// isSuccessed false, which counts as a failed attempt below.
					if(!table || LoaderSetting.instance.Debug_Excep_FACTORYPREFAB){ Debug.LogError("resource table is null ! @ {0} , {1}, {2}", bundle, resource, table); break; }
					if(isFinish()){ isSuccessed = true; break; }
				}catch(Exception e){
					Debug.LogError("{0}\n{1}, {2}", e, bundle, resource); break;
				}
					
				// A request that finished without an asset gets more frames; after the 11th such
				// frame (done_timeout is 10) it gives up.
				if(request.isDone && !request.asset){
					isDone++;
					if(isDone > done_timeout){
						Debug.LogWarning("<color=#ff0000>( ! ) break .../ bundle: {0}/ resource: {1}/ type: {2}/ Contains:{3} / \nrequest.isDone: {4}, / request.asset: {5} / retry_count: {6}</color>", bundle, resource, typeof(T), table.Contains(resource), request.isDone, request.asset, retry_count); 
						// With no BackGroundFrame, no state, or the boot state active, the attempt
						// simply fails and may be retried.
						if(!LocationEntityBase<BackGroundFrame>.getInstance() || LocationEntityBase<BackGroundFrame>.getInstance().state == null
							|| LocationEntityBase<BackGroundFrame>.getInstance().state.GetType() == typeof(LLState_BootFrame)){
							break;
						}
						// requestReboot makes the reboot dialog appear once even if several
						// loaders reach this point; its callback reboots with SkipBootFrame set.
						if(!AssetBundleDLFromXML.instance.requestReboot){
							AssetBundleDLFromXML.instance.requestReboot = true;
							if(OneTimeMaskManager.instance){ OneTimeMaskManager.InMask(this, 0f); }
							Action dialogcallback = ()=>{
								LoaderSetting.SkipBootFrame = true;
								OnBoot.instance.Reboot();
							};
							var resourceinfo = (!Debug.isDebugBuild) ? "broken" : String.Format("debug info: {0}-{1}-{2}", "broken", bundle, resource);
							AssetBundleDLFromXML.dialog("AssetBundleDLFromXML.Error.Reboot", dialogcallback, resourceinfo);
						}
						// The coroutine then yields forever, so the caller never sees this load
						// finish.
						while(true){ yield return true; }
					}
				}
				progress = request.progress;
				waiting = "003-001";
				yield return true;
			}
			progress = 1.0f;
			waiting = "003-002";
			if(isSuccessed){
				// For atlases, the stored asset is the UIAtlas component of the loaded prefab.
				LoadAsyncResultOriginAsset = (typeof(T)!=typeof(UIAtlas)? request.asset : (request.asset as GameObject).GetComponent<UIAtlas>());
				if(LoadAsyncResultOriginAsset){
					LoadAsyncResult = !instantiate ? (UnInstantiate<T>(LoadAsyncResultOriginAsset)) : (UnityEngine.Object.Instantiate(LoadAsyncResultOriginAsset) as T);
					// The collection stores the original asset, not the clone, so later cache hits
					// clone or unwrap it again.
					if(prefabcollection){ prefabcollection.AddPrefabCollection<T>(bundle, collectionName, LoadAsyncResultOriginAsset as T); }
				}
				yield break;
			}
			// With retry_max_count 2, the request is made three times. The third failure ends it
			// with error set and LoadAsyncResult null, leaving loadAsync to decide on a reload.
			retry_count++;
			if(retry_count > retry_max_count){
				Debug.LogError("Missing resource!\n ...{0}, {1}, {2}", bundle, resource, typeof(T));
				error = string.Format("Missing resource! \n ...{0}, {1}, {2}", bundle, resource, typeof(T));
				yield break;
			}
			yield return true;
		}

	}

	/// <summary>
	/// Synchronous variant where the suffix follows the class's T while the asset type and cast
	/// follow Tn. The cache key is the suffixed path, and the returned object is the bundle asset
	/// itself, not a copy.
	/// </summary>
	public Tn load<Tn>(string name, string path) where Tn: class{
		resourceNameFilter(ref path);
		PrefabCollection t_prefabcollection = PrefabCollection.getInstance();
		if(t_prefabcollection && t_prefabcollection.ContaintsKey(name, path)){
			return t_prefabcollection.GetPrefab(name, path).prefab as Tn;
		}
		if(AssetBundleDLFromXML.instance.table(name) == null){
			Debug.LogWarning("missing assetbundle at {0}", name);
			return null;
		}
		UnityEngine.Object aprefab =
			AssetBundleDLFromXML.instance.table(name).LoadAsset(path, typeof(Tn)!=typeof(UIAtlas)?typeof(Tn):typeof(GameObject));
		if(aprefab == null){ Debug.LogWarning("missing prefab at {0} of assetbundle at {1}", path, name); return null; }
		Tn prefab = (typeof(Tn)!=typeof(UIAtlas) ? (aprefab as Tn) : (aprefab as GameObject).GetComponent<Tn>());

		if(t_prefabcollection){ t_prefabcollection.AddPrefabCollection<Tn>(name, path, prefab); }
		return prefab;
	}

	/// <summary>
	/// Same as load&lt;Tn&gt; with Tn equal to T.
	/// </summary>
	public T load(string name, string path){
		resourceNameFilter(ref path);
		PrefabCollection t_prefabcollection = PrefabCollection.getInstance();
		if(t_prefabcollection && t_prefabcollection.ContaintsKey(name, path)){
			return t_prefabcollection.GetPrefab(name, path).prefab as T;
		}
		if(AssetBundleDLFromXML.instance.table(name) == null){
			Debug.LogWarning("missing assetbundle at {0}", name);
			return null;
		}
		UnityEngine.Object aprefab =
			AssetBundleDLFromXML.instance.table(name).LoadAsset(path, typeof(T)!=typeof(UIAtlas)?typeof(T):typeof(GameObject));
		if(aprefab == null){ Debug.LogWarning("missing prefab at {0} of assetbundle at {1}", path, name); return null; }
		T prefab = (typeof(T)!=typeof(UIAtlas) ? (aprefab as T) : (aprefab as GameObject).GetComponent<T>());

		if(t_prefabcollection){ t_prefabcollection.AddPrefabCollection<T>(name, path, prefab); }
		return prefab;
	}

	public static Tnn UnInstantiate<Tnn>(UnityEngine.Object target) where Tnn :class{
		return PrefabCollection.UnInstantiate<Tnn>(target);
	}
}
