/*
 * Maps asset bundles to files on disk and writes, deletes and clears those files. Cached bundles
 * sit under the persistent data root: encrypted ones in Cache and the rest in Cache1 as .tmp
 * files. Builtin files go under the streaming assets root, in one folder per platform. A store
 * call takes the bytes, removes the old file through Delete (which first renames it to a .dust
 * path), then writes under InitCachingLock on a background coroutine and reports progress through
 * a polled result object. Cache clearing runs on a MonoBehaviour attached to a host GameObject,
 * and init must set both root paths before any path is built.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleCacheIO : MonoBehaviour{

	/// <summary>
	/// Copies both roots into the static fields that every directory and file path below is built
	/// from; paths formed before this call contain no root.
	/// </summary>
	public static void init(){
		AssetBundleCacheIO.streamingAssetsPath = Application.streamingAssetsPath;
		AssetBundleCacheIO.persistentDataPath = LoaderSetting.persistentDataPath;
	}



	/// <summary>
	/// Host for the component: the BackGroundFrame instance's GameObject when one exists, otherwise
	/// a GameObject named by buildtool, created once and reused until executeCacheClear destroys
	/// it.
	/// </summary>
	private static GameObject component_target{
		get{
			if (LocationEntityBase<BackGroundFrame>.getInstance ())
				return LocationEntityBase<BackGroundFrame>.getInstance ().gameObject;
			if (!buildtool_target) {
				buildtool_target = new GameObject (buildtool);
			}
			return buildtool_target;
		}
	}
	/// <summary>
	/// Each read removes any AssetBundleCacheIO already on the host and adds a new one, so callers
	/// get a fresh instance with default field values.
	/// </summary>
	private static AssetBundleCacheIO component{
		get {
			AssetBundleCacheIO mC = component_target.GetComponent<AssetBundleCacheIO>();
			if(mC != null) {
				GameObject.Destroy (mC);
			}
			return component_target.AddComponent<AssetBundleCacheIO> ();
		}
	}

	/// <summary>
	/// Relative form of builtinFilePath without the streaming assets root, e.g.
	/// Builtin/&lt;platform&gt;/&lt;hash&gt;.builtin.
	/// </summary>
	public static string builtinFileWwwPath(string name){
		return string.Format ("Builtin/{0}/{1}.builtin",
			LoaderSetting_Method.getPlatformName (),
			LoaderSetting_Method.getBuiltinHash (name));
	}

	public static string builtinFilePath(string name){
		return string.Format ("{0}/{1}/{2}.builtin",
			AssetBundleCacheIO.builtinDirectory,
			LoaderSetting_Method.getPlatformName (),
			LoaderSetting_Method.getBuiltinHash (name));
	}
	public static string builtinFilePath(WWWFactory factory){
		return AssetBundleCacheIO.builtinFilePath (factory.Name);
	}

	/// <summary>
	/// Rename target used by Delete before the real removal; it mirrors cacheFilePath with a .dust
	/// suffix, so both paths sit in the same directory.
	/// </summary>
	public static string cacheFileDeleteMovePath( ABSettingFormat hundle, bool isEncript = false ){
		if (isEncript)
			return string.Format ("{0}/{1}.dust",
				AssetBundleCacheIO.cacheDirectory,
				LoaderSetting_Method.getHash (hundle.name));
		return string.Format ("{0}/{1}.tmp.dust",
			AssetBundleCacheIO.nocacheDirectory,
			LoaderSetting_Method.getHash (hundle.name));
	}
	/// <summary>
	/// The flag picks both directory and extension: true gives Cache/&lt;hash&gt;. and false gives
	/// Cache1/&lt;hash&gt;.tmp, where the hash comes from the bundle name.
	/// </summary>
	public static string cacheFilePath( ABSettingFormat hundle, bool isEncript = false){
		if (isEncript)
			return string.Format ("{0}/{1}.",
				AssetBundleCacheIO.cacheDirectory,
				LoaderSetting_Method.getHash (hundle.name));
		return string.Format ("{0}/{1}.tmp",
			AssetBundleCacheIO.nocacheDirectory,
			LoaderSetting_Method.getHash (hundle.name));
	}

	/// <summary>
	/// Debug Only.
	/// </summary>
	/// <value>The use cache size.</value>
	public static float useCacheSize{
		// Adds the builtin tree, both cache directories and Unity's own cache usage in bytes, then
		// divides by 1024*1024 to report megabytes.
		get {
			return (AssetBundleCacheIO.get_folder_size ( new DirectoryInfo( AssetBundleCacheIO.builtinDirectory ) )
				+ AssetBundleCacheIO.get_folder_size ( new DirectoryInfo( AssetBundleCacheIO.cacheDirectory )) 
				+ AssetBundleCacheIO.get_folder_size ( new DirectoryInfo( AssetBundleCacheIO.nocacheDirectory )) 
				+ Caching.spaceOccupied) / (1024*1024); 
		}
	}

	/// <summary>
	/// Debug Only.
	/// </summary>
	/// <value>The use disk size.</value>
	public static float useDiskSize{
		get {
			return (AssetBundleCacheIO.get_folder_size ( new DirectoryInfo( AssetBundleCacheIO.streamingAssetsPath ) ) 
				+ AssetBundleCacheIO.get_folder_size ( new DirectoryInfo( AssetBundleCacheIO.persistentDataPath ) ) 
				+ Caching.spaceOccupied)  / (1024*1024); 
		}
	}

	/// <summary>
	/// Debug Only.
	/// </summary>
	/// <returns>The folder size.</returns>
	/// <param name="di">Di.</param>
	private static long get_folder_size( DirectoryInfo di )
	{
		// Walks subdirectories recursively; a directory that does not exist counts as 0 bytes.
		if (di.Exists) {
			long a = 0;

			// Add file sizes.
			FileInfo[] fis = di.GetFiles ();
			foreach (FileInfo fi in fis) {
				a += fi.Length;
			}
			// Add subdirectory sizes.
			DirectoryInfo[] dis = di.GetDirectories ();
			foreach (DirectoryInfo d in dis) {
				a += AssetBundleCacheIO.get_folder_size (d);
			}
			return a;
		}
		return 0;
	}
	public static long cacheFreeSpace{
		get{
			// Unity cache free space converted from bytes to megabytes.
			return Caching.spaceFree / (1024*1024); }
	}

	private static string builtinDirectory{
		get{ return string.Format( "{0}/Builtin",AssetBundleCacheIO.streamingAssetsPath); }
	}
	private static string cacheDirectory{
		get{ return string.Format( "{0}/Cache",AssetBundleCacheIO.persistentDataPath); }
	}
	private static string nocacheDirectory{
		get{ return string.Format( "{0}/Cache1",AssetBundleCacheIO.persistentDataPath); }
	}
	// FILESAFE
	private static string cacheDirectoryTmp{
		get{ return string.Format( "{0}/Tmp0",AssetBundleCacheIO.persistentDataPath); }
	}
	private static string nocacheDirectoryTmp{
		get{ return string.Format( "{0}/Tmp1",AssetBundleCacheIO.persistentDataPath); }
	}
	/// <summary>
	/// Runs the iterator through ThreadAction with a callback that calls CacheSetup; the callback
	/// delegate is built once and cached in amy, while a new ThreadResult is made per call.
	/// </summary>
	private static void startThread(IEnumerator task){
		
		ThreadAction.ThreadResult result = new ThreadAction.ThreadResult(typeof(AssetBundleCacheIO));

		if (AssetBundleCacheIO.amy == null) {
			AssetBundleCacheIO.amy = (bool s) => {
				AssetBundleCacheIO.CacheSetup ();
			};
		}
		Action<bool> callback = AssetBundleCacheIO.amy;;
		ThreadAction.StartCoroutineAsync (typeof(AssetBundleCacheIO), task , callback , ref result);
	}
	/// <summary>
	/// Each loop yields once per attempt, so directory creation and removal of an older file are
	/// retried on later steps until they succeed. Deletion errors are swallowed and retried. Only
	/// then are the bytes written, under InitCachingLock, which also serialises writes with
	/// InitCaching.
	/// </summary>
	private static IEnumerator StoreBuiltinFileEnumrate(WWWFactory wwwfact , byte[] data){

		string filesaveDirectoryRoot = string.Format("{0}/{1}",AssetBundleCacheIO.builtinDirectory , LoaderSetting_Method.getPlatformName() );

		while (!Directory.Exists (filesaveDirectoryRoot)) {
			try{
				if (!Directory.Exists (filesaveDirectoryRoot)) {
					Directory.CreateDirectory (filesaveDirectoryRoot);
				}
			}finally{ }
			yield return true;
		}
		while (File.Exists (AssetBundleCacheIO.builtinFilePath (wwwfact))) {
			try{
				File.Delete (AssetBundleCacheIO.builtinFilePath (wwwfact));
			}catch( Exception ){ }
			yield return true;
		}
		lock(AssetBundleCacheIO.InitCachingLock){
			File.WriteAllBytes ( AssetBundleCacheIO.builtinFilePath (wwwfact) , data);
		}
	}
	private static IEnumerator	StoreEncEnumrate(EnumratorContainer container){

		// Calls InitCaching on each step until both cache directories exist.
		while (!Directory.Exists (AssetBundleCacheIO.nocacheDirectory) || !Directory.Exists (AssetBundleCacheIO.cacheDirectory)) {
			try{
				AssetBundleCacheIO.InitCaching ();
			}finally{ }
			yield return true;
		}
		while (File.Exists (container.cachepath)) {
			// Delete returns false after a logged exception, so this inner loop keeps retrying;
			// the outer loop then rechecks that the file is gone.
			while (! AssetBundleCacheIO.Delete (container.hundler , true ) ) {
				yield return true;
			}
			yield return true;
		}

		// isDelete signals that the old file is gone, and isFinish is set only after the new bytes
		// are written, so a caller polling the result can tell the two stages apart.
		container.res.isDelete = true;
		lock(AssetBundleCacheIO.InitCachingLock){
			File.WriteAllBytes ( container.cachepath , container.bytes);
		}
		container.res.isFinish = true;
  	}
	private static IEnumerator	StoreEnumrate(EnumratorContainer container){
		
		while (!Directory.Exists (AssetBundleCacheIO.nocacheDirectory) || !Directory.Exists (AssetBundleCacheIO.cacheDirectory)) {
			try{
				AssetBundleCacheIO.InitCaching ();
			}finally{ }
			yield return true;
		}
		while (File.Exists (container.cachepath)) {
			// Same sequence as StoreEncEnumrate, except that Delete is asked for the non-encrypted
			// path.
			while (! AssetBundleCacheIO.Delete (container.hundler , false ) ) {
				yield return true;
			}
			yield return true;
		}

		container.res.isDelete = true;
		lock(AssetBundleCacheIO.InitCachingLock){
			File.WriteAllBytes ( container.cachepath , container.bytes);
		}
		container.res.isFinish = true;
  	}



	/// <summary>
	/// Returns the target path at once; the file exists only after the background step has written
	/// it.
	/// </summary>
	public static string StoreBuiltinFile(WWWFactory factory , byte[] data){

		AssetBundleCacheIO.Ready ();
		
		AssetBundleCacheIO.startThread (AssetBundleCacheIO.StoreBuiltinFileEnumrate ( factory , data ) );

		return AssetBundleCacheIO.builtinFilePath( factory );
	}
	/// <summary>
	/// The returned result is filled in later by StoreEncEnumrate, so poll isFinish before reading
	/// the file. The cache path and bytes are taken from the factory during this call, in the
	/// EnumratorContainer constructor.
	/// </summary>
	public static AssetBundleCacheIOResult StoreEnc(WWWFactory factory){

		AssetBundleCacheIOResult reskey = new AssetBundleCacheIOResult ();

		AssetBundleCacheIO.Ready ();
		
		AssetBundleCacheIO.startThread (AssetBundleCacheIO.StoreEncEnumrate ( new EnumratorContainer( factory , reskey) ) );

		return reskey;
	}
	/// <summary>
	/// Same as StoreEnc, but runs StoreEnumrate.
	/// </summary>
	public static AssetBundleCacheIOResult Store(WWWFactory factory){

		AssetBundleCacheIOResult reskey = new AssetBundleCacheIOResult ();

		AssetBundleCacheIO.Ready ();
		
		AssetBundleCacheIO.startThread (AssetBundleCacheIO.StoreEnumrate ( new EnumratorContainer( factory , reskey) ) );

		return reskey;

	}



	/// <summary>
	/// Creates both cache directories if they are missing, under the same lock used for file
	/// writes.
	/// </summary>
	public static void InitCaching(){
		lock(AssetBundleCacheIO.InitCachingLock){
			if (!Directory.Exists (AssetBundleCacheIO.nocacheDirectory)) {
				Directory.CreateDirectory (AssetBundleCacheIO.nocacheDirectory);
			}
			if (!Directory.Exists (AssetBundleCacheIO.cacheDirectory)) {
				Directory.CreateDirectory (AssetBundleCacheIO.cacheDirectory);
			}
		}
	}
	public static void CacheSetup(){
		if (Directory.Exists (AssetBundleCacheIO.cacheDirectory)) {
		}
		if (Directory.Exists (AssetBundleCacheIO.nocacheDirectory)) {
		}
	}
	public static void Ready(){
	
		// Reading component replaces any existing instance with a new one, and that new one is
		// then scheduled for destruction.
		GameObject.Destroy (AssetBundleCacheIO.component);
	}
	/// <summary>
	/// Removes a cached file in steps: a leftover .dust file is deleted, the cache file is renamed
	/// to it, and that file is deleted. If the rename reports failure, the cache file is deleted in
	/// place. Any exception is logged and becomes a false return, which the store iterators treat
	/// as a reason to retry.
	/// </summary>
	public static bool Delete(ABSettingFormat factory , bool isEncript , bool isRetryble = true){

		lock(AssetBundleCacheIO.lockobject){
			string path = AssetBundleCacheIO.cacheFilePath (factory , isEncript);
			string movefile = AssetBundleCacheIO.cacheFileDeleteMovePath (factory,isEncript);
				
			bool amx = false;
			try{
				FileIO.Delete (movefile);
				bool ads = FileIO.Move (path , movefile);
				if (!ads) {
					FileIO.Delete (path );
				}
				FileIO.Delete (movefile);
			}catch( Exception e){
				Debug.LogError ("[exception] AssetBundleCacheIO\n------------\n{0}\n------------\n {1}\n------------\n {2}" , path , movefile , e);
				amx = true;
			}
			return !amx;
		}
	}
	/// <summary>
	/// Debug Only.
	/// </summary>
	public static void ClearBuiltin(){
		// Deletes the whole Builtin tree under lockobject, the same lock that Delete and
		// executeCacheClear hold.
		lock(AssetBundleCacheIO.lockobject){
			if( Directory.Exists(AssetBundleCacheIO.builtinDirectory) ){
				Directory.Delete (AssetBundleCacheIO.builtinDirectory , true);
			}
		}
	}
	/// <summary>
	/// Debug Only
	/// </summary>
	/// <param name="factory">Factory.</param>
	public static void Clear(WWWFactory factory){
	}
	public static void Clear(){
		// Schedules executeCacheClear on a new component after ASSETBUNDLE_DELETE_TIME seconds,
		// only when the loader settings exist and enable one-time cache clearing.
		if (LoaderSetting.instance != null && 
			LoaderSetting.instance.USING_ONETIME_CACHECLEAR) {
			AssetBundleCacheIO.component.Invoke ("executeCacheClear", LoaderSetting.instance.ASSETBUNDLE_DELETE_TIME);
		}
	}
	public static bool isDirectoryCreard(){
		// True only when both Cache and Cache1 are absent; if either directory remains, the result
		// is false.
		return !Directory.Exists (cacheDirectory) && !Directory.Exists (nocacheDirectory) ;
	}
	public static void ClearNow(bool fix = false){
		// Runs the clear at once on a fresh component; fix set to true clears both directories
		// regardless of the keep settings.
		AssetBundleCacheIO target = AssetBundleCacheIO.component;
		target.fixCacheClear = fix;
		target.executeCacheClear ();
	}
	/// <summary>
	/// Under lockobject, each directory not kept by the settings (or both, when fixCacheClear is
	/// set) is cleared in three steps: its Tmp staging directory is deleted, the live contents are
	/// moved there, and that directory is deleted. Afterwards the created host GameObject is
	/// destroyed if there is one, otherwise only this component.
	/// </summary>
	private void executeCacheClear(){
		
		Debug.Log ("[!] AssetBundleCacheIO.executeCacheClear ...fixCacheClear: {0} / ASSETBUNDLE_KEEP_CACHEFILE: {1} / ASSETBUNDLE_KEEP_NOCACHEFILE: {2}" , 
			fixCacheClear , LoaderSetting.instance && LoaderSetting.instance.ASSETBUNDLE_KEEP_CACHEFILE ,
			LoaderSetting.instance && LoaderSetting.instance.ASSETBUNDLE_KEEP_NOCACHEFILE );

		Debug.Log ("cacheDirectoryTmp : {0}" , cacheDirectoryTmp);
		Debug.Log ("cacheDirectory : {0}" , cacheDirectory);
		Debug.Log ("nocacheDirectoryTmp : {0}" , nocacheDirectoryTmp);
		Debug.Log ("nocacheDirectory : {0}" , nocacheDirectory);
		
		lock (AssetBundleCacheIO.lockobject) {
			bool unload = false;
			// The unload flag makes loaded bundles unload once before the first clear, even when
			// both directories are cleared.
			Action func_unload = ()=>{
				if( !unload ){
					AssetBundleDLFromXML.UnloadAll(false, true);
					unload = true;
				}
			};
			
			if (fixCacheClear || !LoaderSetting.instance.ASSETBUNDLE_KEEP_CACHEFILE) {
				func_unload();
				FileIO.DeleteAll (cacheDirectoryTmp);
				FileIO.MoveAll (cacheDirectory , cacheDirectoryTmp );
				FileIO.DeleteAll (cacheDirectoryTmp);
			}
			if (fixCacheClear || !LoaderSetting.instance.ASSETBUNDLE_KEEP_NOCACHEFILE) {
				func_unload();
				FileIO.DeleteAll (nocacheDirectoryTmp);
				FileIO.MoveAll (nocacheDirectory , nocacheDirectoryTmp);
				FileIO.DeleteAll (nocacheDirectoryTmp);
			}
			if (buildtool_target) {
				Debug.Log (buildtool_target);
				GameObject.DestroyImmediate (buildtool_target);
				buildtool_target = null;
			} else {
				GameObject.DestroyImmediate (this);
			}


			
		}
	}
	public static string getPath(WWWFactory factory){
		string cachepath = AssetBundleCacheIO.cacheFilePath( factory.from.assetbundle , false );
		return cachepath;
	}
	public static string getEncPath(WWWFactory factory){
		string cachepath = AssetBundleCacheIO.cacheFilePath( factory.from.assetbundle , true );
		return cachepath;
	}
	public static string getWWWPath(WWWFactory factory){
		string cachepath = AssetBundleCacheIO.cacheFilePath( factory.from.assetbundle , false );
		return string.Format("file://{0}" , cachepath);
	}
	public static string getEncWWWPath(WWWFactory factory){
		string cachepath = AssetBundleCacheIO.cacheFilePath( factory.from.assetbundle , true );
		return string.Format("file://{0}" , cachepath);
	}
	public static bool cacheExists(ABSettingFormat save){
		// Picks one check, in order. With ASSETBUNDLE_KEEP_NOCACHEFILE, the plain .tmp file must
		// exist. Otherwise a onetime bundle needs its encrypted file. Otherwise Unity's cache is
		// asked whether contains_version is stored under the plain path. E.g. keep setting off and
		// onetime true checks Cache/<hash>.
		bool isExists = true;
		if (LoaderSetting.instance.ASSETBUNDLE_KEEP_NOCACHEFILE) {
			isExists = File.Exists( AssetBundleCacheIO.cacheFilePath( save , false ) );
		}else if (save.onetime) {
			isExists = File.Exists( AssetBundleCacheIO.cacheFilePath( save , true ) );
		} else {
			isExists = Caching.IsVersionCached( AssetBundleCacheIO.cacheFilePath( save , false ) , save.contains_version );
		}
		return isExists;
	}
	public static bool localEncExists(ABSettingFormat save){
		return File.Exists (AssetBundleCacheIO.cacheFilePath (save , true) );
	}

	/// <summary>
	/// Name of the fallback host GameObject created by component_target.
	/// </summary>
	private static string buildtool = ".buildtool.AssetBundleCacheIO";

	private static GameObject buildtool_target;

	private bool fixCacheClear;
	public static string streamingAssetsPath;
    public static string persistentDataPath;
	/// <summary>
	/// Guards directory creation and the file writes in this class.
	/// </summary>
	private static object InitCachingLock = new object();

	public class AssetBundleCacheIOResult{
		public bool isDelete = false;
		public bool isFinish = false;
	}
	/// <summary>
	/// Captures the bundle handler, target path and bytes when constructed; the path follows the
	/// bundle's onetime flag.
	/// </summary>
	public class EnumratorContainer{	

		public ABundleHundler    hundler;
		public bool              onetime;
		public string            cachepath;
		public byte[]            bytes;
		public AssetBundleCacheIOResult res;
		public EnumratorContainer(
			WWWFactory wwwfact,
			AssetBundleCacheIOResult r){

			hundler   = wwwfact . from . assetbundle;
			onetime   = wwwfact . from . assetbundle . onetime;
			cachepath = AssetBundleCacheIO.cacheFilePath( wwwfact.from.assetbundle , wwwfact.from.assetbundle.onetime );
			bytes     = wwwfact . getbyte();
			res       = r;
		}
	}

	/// <summary>
	/// Guards Delete, ClearBuiltin and executeCacheClear.
	/// </summary>
	private static object lockobject = new object();
	private static Action<bool> amy;
}
