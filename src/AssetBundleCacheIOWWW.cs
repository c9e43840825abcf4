/*
 * Keeps a saved list of URL, version and name entries whose Unity WWW cache should be cleared, and
 * works through that list later. ClearWwwAssetCache only appends an entry to the save data.
 * Execute starts an iterator that Update advances one step per frame, and each entry is removed
 * from the save data once it has been handled. The static instance points at the live component
 * between Awake and OnDestroy, and lastCacheSavedata mirrors the most recent read or write of the
 * save data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AssetBundleCacheIOWWW : MonoBehaviour {

	public static AssetBundleCacheIOWWW instance;

	/// <summary>
	/// Progress handle returned to callers: isReady means the save data held a list, isFinish that
	/// processing ended, and wwwclearlist maps each url@name key to whether it was handled.
	/// </summary>
	public class UnloadAllAndCacheClearResult{
		public bool isFinish = false;
		public bool isReady = false;
		public Dictionary<string,bool> wwwclearlist = new Dictionary<string, bool>();
	}

	[SerializeField]private bool startClearWwwAssetCache = false;
	[SerializeField]private bool runClearWwwAssetCache = false;
	[SerializeField]private IEnumerator current_running = null;
	[SerializeField]private UnloadAllAndCacheClearResult clearResult = null;
	[SerializeField]public SaveData_ClearWwwAssetCache lastCacheSavedata;


	private static object lockClearWwwAssetCache = new object();
	/// <summary>
	/// True when no clear is in progress and either no save data has been read yet or the last one
	/// read still lists entries.
	/// </summary>
	public bool isActive{
		get{return this.clearResult == null && 
				(this.lastCacheSavedata == null || this.lastCacheSavedata.Infos.Length > 0 );
		}
	}

	void Awake(){
		AssetBundleCacheIOWWW.instance = this;
	}
	void OnDestroy(){
		AssetBundleCacheIOWWW.instance = null;
	}
	/// <summary>
	/// Steps the iterator by hand; when it ends, clearResult is reset so isActive can become true
	/// again.
	/// </summary>
	void Update(){
		if( this.current_running != null ){
			if( !this.current_running.MoveNext() ){
				Debug.Log("4. wwwCacheClearFromSavedata. isClearCacheFinished");

				this.clearResult = null;
				this.startClearWwwAssetCache = false;
				this.current_running = null;
			}
		}
	}
	private static SaveGame cacheSaveInstance{
		get{
			return LocationDefault<BackGroundFrame>.getSaveInstance () == null ? null : LocationDefault<BackGroundFrame>.getSaveInstance ();
		}
	}
	/// <summary>
	/// Reads the stored data, storing a new empty one if none exists, and mirrors it into the live
	/// instance; returns null when no save instance is available.
	/// </summary>
	private static SaveData_ClearWwwAssetCache cacheSaveRead{
		get{
			if (AssetBundleCacheIOWWW.cacheSaveInstance != null) {
				SaveData_ClearWwwAssetCache m = AssetBundleCacheIOWWW.cacheSaveInstance.Read<SaveData_ClearWwwAssetCache> ();
				if (m == null) {
					m = new SaveData_ClearWwwAssetCache ();
					AssetBundleCacheIOWWW.cacheSaveInstance.Store<SaveData_ClearWwwAssetCache> (m);
				}
				if( AssetBundleCacheIOWWW.instance ){
					AssetBundleCacheIOWWW.instance.lastCacheSavedata = m;
				}
				return m;
			}
			return null;
			}
	}
	private static void cacheSaveStore(SaveData_ClearWwwAssetCache save){
		if( AssetBundleCacheIOWWW.instance ){
			AssetBundleCacheIOWWW.instance.lastCacheSavedata = save;
		}
		AssetBundleCacheIOWWW.cacheSaveInstance.Store<SaveData_ClearWwwAssetCache> ( save );
	}
	/// <summary>
	/// Only appends to the saved list; the entry is cleared by a later Execute. The returned result
	/// is already finished and ready.
	/// </summary>
	public static UnloadAllAndCacheClearResult ClearWwwAssetCache(string url, int Version , string Name){

		SaveData_ClearWwwAssetCache save = AssetBundleCacheIOWWW.cacheSaveRead;

		if( save != null ){
			var list = (save.Infos == null) ?  new List<ClearWwwAssetCacheInfo>() : save.Infos.ToList ();

			list.Add ( new ClearWwwAssetCacheInfo{
				Url = url,
				Version = Version,
				Name = Name
			});

			save.Infos = list.ToArray();

			AssetBundleCacheIOWWW.cacheSaveStore (save);

			Debug.Log ("1. SaveData_ClearWwwAssetCache");
		}else{
			Debug.LogWarning( "1. missing ClearWwwAssetCache cacheSave: {0} / cacheSaveInstance: {1}" , AssetBundleCacheIOWWW.cacheSaveRead , AssetBundleCacheIOWWW.cacheSaveInstance );
		}

		return new UnloadAllAndCacheClearResult(){isFinish = true, isReady = true};
	}
	/// <summary>
	/// Starts a run over all saved entries; with no save data or no list, the result finishes at
	/// once.
	/// </summary>
	public  UnloadAllAndCacheClearResult Execute(){
		Debug.Log ("1. wwwCacheClearFromSavedata. start");
		this.startClearWwwAssetCache = true;
		this.clearResult = new UnloadAllAndCacheClearResult ();

		SaveData_ClearWwwAssetCache save = AssetBundleCacheIOWWW.cacheSaveRead;
		if (save != null && save.Infos != null) {
			this.clearResult.isReady = true;
			Debug.Log ("3. WwwCacheClearFromSavedata");
			this.current_running = this._ClearWwwAssetCache ( save.Infos , this.clearResult );
		}else{
			Debug.LogWarning ("3. missing WwwCacheClearFromSavedata");
			this.clearResult.isFinish = true;
		}

		return this.clearResult;
	}

	/// <summary>
	/// Finishes immediately when one-time clearing is off, when bundles come from WWW download, or
	/// when a run is already active. Otherwise it handles the entries one after another and clears
	/// the running flag at the end.
	/// </summary>
	private IEnumerator _ClearWwwAssetCache(ClearWwwAssetCacheInfo[] infos, UnloadAllAndCacheClearResult result){
		if (!LoaderSetting.instance.USING_ONETIME_CACHECLEAR) {
			result.isFinish = true;
			yield break;
		}
		if (LoaderSetting.instance.USING_ASSETBUNDLE_DLFROM_WWW) {
			result.isFinish = true;
			yield break;
		}
		if (this.runClearWwwAssetCache) { 
			result.isFinish = true;
			yield break;
		}
		this.runClearWwwAssetCache = true;

		foreach( ClearWwwAssetCacheInfo s in infos ){ 
			IEnumerator e = this.ClearCacheEnumerator (s , result );
			while( e.MoveNext () ){
				yield return  true;
			}
		}
		result.isFinish = true;
		this.runClearWwwAssetCache = false;

		yield return true ;
	}


	/// <summary>
	/// An url@name key already seen in this result is skipped. For a non-empty URL it optionally
	/// waits, waits for Caching.ready, then requests the bundle with the saved version until the
	/// request finishes or errors, and disposes it. The entry is then removed from the save data
	/// and marked true; entries with an empty URL are removed without a request.
	/// </summary>
	public IEnumerator ClearCacheEnumerator(ClearWwwAssetCacheInfo s , UnloadAllAndCacheClearResult result){

		if (result != null && ! result.wwwclearlist.ContainsKey (s.Url+"@"+s.Name)) {

			result.wwwclearlist.Add (s.Url+"@"+s.Name, false);

			#region TIME
			if ( !string.IsNullOrEmpty( s.Url )) {  
				if( LoaderSetting.instance.ClearWwwAssetCacheTime > 0 ){
					yield return new WaitForSeconds ( LoaderSetting.instance.ClearWwwAssetCacheTime );
				}
				lock (AssetBundleCacheIOWWW.lockClearWwwAssetCache) {
					while (!Caching.ready) {
						yield return true;
					}
					var wwwObj = WWW.LoadFromCacheOrDownload ( s.Url , s.Version , 1 );

					wwwObj.threadPriority = LoaderSetting.instance.ASSETBUNDLE_PRIORITY_OF_CLEAR;
					while (! wwwObj.isDone && wwwObj.error == null) {
						yield return true ;
					}
					wwwObj.Dispose ();
					wwwObj = null;
				}
			}
			#endregion
			AssetBundleCacheIOWWW.DeleteClearWwwAssetCache ( s.Url , s.Name );
			if ( result.wwwclearlist.ContainsKey(s.Url+"@"+s.Name) ) {
				result.wwwclearlist [s.Url+"@"+s.Name] = true;
			}
		}

		yield break;
	}

	/// <summary>
	/// Removes only the first entry matching both name and URL, then stores the list back.
	/// </summary>
	private static void DeleteClearWwwAssetCache(string url , string Name){

		SaveData_ClearWwwAssetCache save = AssetBundleCacheIOWWW.cacheSaveRead;

		if( save != null ){
			var list = (save.Infos == null) ?  new List<ClearWwwAssetCacheInfo>() : save.Infos.ToList ();
			for (int i = 0; i < list.Count; i++) {
				if (list[i].Name == Name && list[i].Url == url) {
					list.RemoveAt (i);
					break;
				}
			}
			save.Infos = list.ToArray();

			AssetBundleCacheIOWWW.cacheSaveStore (save);
		}else{
			Debug.LogWarning( "2. missing DeleteClearWwwAssetCache"); 
		}
	}

}


[System.Serializable]
public class SaveData_ClearWwwAssetCache : ISavedata {
	public ClearWwwAssetCacheInfo[] Infos = new ClearWwwAssetCacheInfo[]{};
}


[System.Serializable]
public class ClearWwwAssetCacheInfo{
	public string Name;
	public string Url;
	public int Version = 0;
}
