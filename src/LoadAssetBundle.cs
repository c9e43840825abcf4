/*
 * Turns a downloaded WWW asset bundle into a loaded AssetBundle. Plain (NoEncrypt) bundles are
 * handed straight to the caller; for encrypted ones the main TextAsset's bytes are decrypted and
 * loaded from memory, a file or the WWW cache. ExecuteAction checks the main asset and starts
 * ExtensionCoroutineAction. That coroutine either stores an encrypted local copy and loads it
 * through LoadFromLocalEnc, or builds a CreateRequestFromByte and drives getAssetBundleFromByte,
 * which stores the cache and calls Execute_LoadFromLocalCache to pick a load route by CreateFrom.
 * Coroutines poll the request's isLoaded and isDone flags, and mGUIMessage gathers a step-numbered
 * trace.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class LoadAssetBundle : ILoadStreamingAssets {
	/// <summary>
	/// Substrings searched for in WWW error text by the isError helpers below; Error.none has no
	/// entry here.
	/// </summary>
	public static Dictionary<Error, string> errors = new Dictionary<Error, string> () {
		{ Error.already, "same name is already loaded" },
		{ Error.crcmismatch, "CRC Mismatch" },
		{ Error.rebuild, "Rebuild the AssetBundle" },
		{ Error.already_file, "same files are already loaded." }
	};
	/// <summary>
	/// Every progress kind maps to the same text.
	/// </summary>
	public static readonly Dictionary<progress, string> PROCESSING_MESSAGE = new Dictionary<progress, string> () {
		{progress.Decryption,	"now loading..."},
		{progress.Encryption,	"now loading..."},
		{progress.Loading,		"now loading..."},
		{progress.Caching,		"now loading..."},
	};
	/// <summary>
	/// True when the message holds either "already loaded" text, e.g. an error ending in "same
	/// files are already loaded." matches the second test; a null or empty message gives false.
	/// </summary>
	public static bool isErrorAllreadyLoaded (string mes) {
		return (!string.IsNullOrEmpty(mes) && mes.Contains(errors[Error.already])) || (!string.IsNullOrEmpty(mes) && mes.Contains(errors[Error.already_file]));
	}
	/// <summary>
	/// Case-sensitive substring test; a null or empty message gives false.
	/// </summary>
	public static bool isErrorCrcMismatch (string mes) {
		return !string.IsNullOrEmpty(mes) && mes.Contains(errors[Error.crcmismatch]);
	}
	public static bool isErrorRebuild (string mes) {
		return !string.IsNullOrEmpty(mes) && mes.Contains(errors[Error.rebuild]);
	}

	/// <summary>
	/// Read from the LoaderSetting singleton on every access, so a setting change takes effect on
	/// the next read.
	/// </summary>
	public static CreateFrom usingCreateFromType {
		get {
			return LoaderSetting.instance.USING_ASSETBUNDLE_CREATEFROMTYPE;
		}
	}
	static UILabel progress_view_object { get { return LocationEntityBase<BackGroundFrame>.getInstance ().progress_view_object; } }
	public static void setProgress (progress type) {
	}
	public static void clearProgress () {
	}
	/// <summary>
	/// Proxies the trace text kept on AssetBundleDLFromXML.instance; with no instance, reads give
	/// an empty string and writes are dropped, so += only accumulates while that instance exists.
	/// </summary>
	static string mGUIMessage {
		get {
			return AssetBundleDLFromXML.instance ? AssetBundleDLFromXML.instance.mGUIMessage : string.Empty;
		}
		set {
			if (AssetBundleDLFromXML.instance)
				AssetBundleDLFromXML.instance.mGUIMessage = value;
		}
	}
	/// <summary>
	/// State for one load. isLoaded is set when the chosen load route finishes, isDone by the
	/// callback wrappers in the public entry points or by ExtensionCoroutineAction. frombyte and
	/// fromkey hold the encrypted bytes and their decryption key.
	/// </summary>
	public class CreateRequestFromByte : System.IDisposable {
		/// <summary>
		/// getAssetBundleFromByte makes CreateFromWWW skip its cache-missing check, and
		/// setFromByteOnly makes getAssetBundleFromByte store the bytes without loading a bundle.
		/// </summary>
		public enum Order {
			getAssetBundleFromByte = 0,
			LoadFromLocalCache ,
			LoadFromLocalEnc,
			usecache,
			setFromByteOnly,
		}
		public Order order;
		public CreateFrom fromtype;
		public ILoadStreamUser from;
		public Func<byte[]> getbyte;
		public byte[] frombyte;
		public string fromkey;
		public bool isLoaded;
		public bool isDone;
		/// <summary>
		/// The bundle is not held on this object but in AssetBundleDLFromXML under the bundle name
		/// plus ".CreateRequestFromByte", so requests for the same bundle name share one entry;
		/// both accessors need from to be non-null.
		/// </summary>
		public UnityEngine.AssetBundle assetBundle {
			get {
				return AssetBundleDLFromXML.instance.GetAssetBundleEntity (from.assetbundle.name + ".CreateRequestFromByte");
			}
			set {
				AssetBundleDLFromXML.instance.AddAssetBundleEntityOfCache (
					from.assetbundle.name + ".CreateRequestFromByte",
					from.assetbundle,
					value
				);
			}
		}
		public void Dispose () {
			// Must run before from is cleared, because the setter builds its key from
			// from.assetbundle.name.
			assetBundle = null;
			from = null;
			getbyte = null;
			frombyte = null;
			fromkey = null;
		}
	}
	/// <summary>
	/// File, Memory and WWW select the route in Execute_LoadFromLocalCache; NoEncrypt bundles skip
	/// decryption in ExtensionCoroutineAction and would take the memory route there.
	/// </summary>
	public enum CreateFrom {
		NoEncrypt,
		File,
		Memory,
		WWW,
	}
	/// <summary>
	/// Set by getAssetBundleFromByte and called through OnError; each call of that coroutine
	/// replaces the previous handler.
	/// </summary>
	private Action<WWW> attach_onerror;
	/// <summary>
	/// Starts storing the cache, clears an existing WWW cache entry for this bundle's url and
	/// version, waits for the store, then loads unless the order is setFromByteOnly.
	/// </summary>
	private IEnumerator getAssetBundleFromByte (CreateRequestFromByte createrequest) {
		// Stays empty in this method; Execute_LoadFromLocalCache combines its own isCacheLoaded
		// and isLoaded steps onto a new delegate inside the callee.
		Action callback = () => {};
		var checkpath = AssetBundleCacheIO.cacheFilePath (wwwFactoryCache.from.assetbundle, wwwFactoryCache.from.assetbundle.onetime);
		mGUIMessage += string.Format ("     4-2-1-1. getAssetBundleFromByte.step1 ...{0}\n", createrequest.fromkey);
		var createfrom = createrequest.fromtype;
		// The store runs in the background; its isFinish is polled below after any cache clearing.
		var result = AssetBundleCacheIO.Store (wwwFactoryCache);
		mGUIMessage += string.Format ("     4-2-1-4. File.Exists ...status: {0}, Exists? {1}\npath : {2}", wwwFactoryCache.from.assetbundle, File.Exists (checkpath), checkpath);
		if (AssetBundleCacheIO.cacheExists (createrequest.from.assetbundle)) {
			var cache_result = new AssetBundleCacheIOWWW.UnloadAllAndCacheClearResult ();
			var info = new ClearWwwAssetCacheInfo ();
			info.Url = AssetBundleCacheIO.getWWWPath (wwwFactoryCache);
			info.Version = wwwFactoryCache.ContainsVersion;
			info.Name = createrequest.from.assetbundle.name;
			Debug.Log ("clear cache @ {0}/ {1}/ \n{2}", info.Name, info.Version, info.Url);

			// The clear enumerator is stepped inline, so each of its steps costs this coroutine
			// one frame instead of starting a separate coroutine.
			var cache_enumerator = AssetBundleCacheIOWWW.instance.ClearCacheEnumerator (info, cache_result);
			while (cache_enumerator.MoveNext ()) {
				yield return true;
			}
		} 
		while (!result.isFinish) {
			yield return true;
		}
		mGUIMessage += string.Format ("     4-2-1-5. File.Exists.end ...path:{0}, Exists? {1}\n", wwwFactoryCache.from.assetbundle, File.Exists (checkpath));
		if (develop) {
    		Debug.Log ("* start at memory .LoadFromLocalCache");
		}
		// setFromByteOnly comes from the isIfDownloadNotLoad path: the data is stored and the user
		// marked as cached, but no bundle is loaded.
		if (createrequest.order == CreateRequestFromByte.Order.setFromByteOnly) {
			createrequest.isLoaded = true;
			var mine = createrequest.from as ILoadAssetBundleUser;
			if (mine != null)
				mine.isCacheLoaded = true;
		} else {
			// Switching the order makes CreateFromWWW skip its cache-missing check for this
			// request.
			createrequest.order = CreateRequestFromByte.Order.getAssetBundleFromByte;
			// The WWW is unloaded and disposed before its error is read. CRC mismatch, already
			// loaded and rebuild errors, and a null WWW from the file or cache-missing paths, go
			// to the recovery handler. Any other error runs the load again through OnError,
			// so it keeps retrying until it succeeds or hits one of those.
			attach_onerror = (WWW w) => {
				string mes = null;
				string url = null;
				if (w != null) {
					if (w.assetBundle) {
						w.assetBundle.Unload (true);
					}
					mes = w.error;
					url = w.url;
					w.Dispose ();
				}
				mGUIMessage += string.Format ("     4-2-2-999. LoadFromLocalCache.error.overide  ...{0}\n error:{1}\n", createrequest.fromkey, mes);
				if (isErrorCrcMismatch (mes)) {
					Debug.LogError ("CRC Mismatch Error! name: {0},  url : {1}\n\nmessage:\n{2}", createrequest.from.assetbundle.name, url, mes);
					LoadRecoverActions.toError (null);
				} else if (isErrorAllreadyLoaded (mes)) {
					Debug.LogError ("AllreadyLoadedError! name: {0},  url : {1}:\n{2}", createrequest.from.assetbundle.name, url, mes);
					LoadRecoverActions.toError (null);
				} else if (isErrorRebuild (mes)) {
					Debug.LogError ("ErrorRebuild! name: {0},  url : {1}:\n{2}", createrequest.from.assetbundle.name, url, mes);
					LoadRecoverActions.toError (null);
				} else if (w == null) {
					Debug.LogError ("Load Failed! name: {0}", createrequest.from.assetbundle.name);
					LoadRecoverActions.toError (null);
				} else {
					Debug.LogError ("Error Something! name: {0},  url : {1}:\n{2}", createrequest.from.assetbundle.name, url, mes);
					Execute_LoadFromLocalCache (createrequest, wwwFactoryCache, callback, OnError);
				}
			};
			mGUIMessage += string.Format ("     4-2-1-6. start Execute_LoadFromLocalCache... {0}\n", wwwFactoryCache.from.assetbundle.name);
			// OnError is passed rather than the lambda, so retries look up attach_onerror at call
			// time.
			Execute_LoadFromLocalCache (createrequest, wwwFactoryCache, callback, OnError);
			// isLoaded is set only by the success chain inside Execute_LoadFromLocalCache; the
			// handler above doesn't set it, so this loop keeps yielding while recovery runs.
			while (!createrequest.isLoaded) {
				yield return true;
			}
		}
		mGUIMessage += string.Format ("     4-2-2-9. wait Execute_LoadFromLocalCache... {0}\n", wwwFactoryCache.from.assetbundle.name);
		yield break;
	}
	/// <summary>
	/// Only valid after getAssetBundleFromByte has assigned attach_onerror.
	/// </summary>
	void OnError (WWW w) {
		attach_onerror (w);
	}
	//すでに暗号化ファイルがあるとき
	public static CreateRequestFromByte LoadFromLocalEnc (WWWFactory wwwFactoryCache, Action callback = null, Action<WWW> onerror = null, Func<byte []> read = null) {
		// By default the encrypted bytes come from the local encrypted cache file;
		// ExtensionCoroutineAction instead passes the in-memory bytes it already holds.
		if (read == null) {
			read = () => {
				var create_path = AssetBundleCacheIO.cacheFilePath (wwwFactoryCache.from.assetbundle, true);
				return File.ReadAllBytes (create_path);
			};
		}

		var createrequest = new CreateRequestFromByte () {
			fromtype = wwwFactoryCache.from.assetbundle.createfrom,
			from = wwwFactoryCache.from,
			order = CreateRequestFromByte.Order.LoadFromLocalEnc
		};
		(wwwFactoryCache.from as ILoadAssetBundleUser).isDecryption = true;
		// Combining with a null callback yields just this lambda, so isDone is set even when the
		// caller passed nothing.
		callback += () => createrequest.isDone = true;
		return Execute_LoadFromLocalEnc (createrequest, wwwFactoryCache, callback, onerror, read);
	}
	/// <summary>
	/// The callback chain runs the caller's steps first, then marks the user as cache-loaded. With
	/// no encrypted file the chain runs at once and isLoaded is set with no bundle.
	/// </summary>
	static CreateRequestFromByte Execute_LoadFromLocalEnc (CreateRequestFromByte createrequest, WWWFactory wwwFactory, System.Action callback = null, Action<WWW> onerror = null, Func<byte []> read = null) {
		Action cache_resetcallback = () => {
			var mine2 = createrequest.from as ILoadAssetBundleUser;
			if (mine2 != null)
				mine2.isCacheLoaded = true;
			else
				createrequest.from.OnError ("don't cast for ILoadAssetBundleUser....");
		};
		callback = callback ?? delegate () {
		};
		callback += cache_resetcallback;
		onerror = onerror ?? delegate (WWW w) {
			callback ();
		};
		Debug.Log ("* check CreateFrom.Memory : {0}/ {1}/ {2}", createrequest.isDone, createrequest.order, createrequest.assetBundle);
		if (wwwFactory.from.assetbundle.isEncExists ()) {
			Debug.Log ("* start at CreateFrom.Memory");
			// Decryption runs synchronously here with the bundle name as key; only the memory load
			// afterwards is asynchronous.
			var tmp = AssetBundle.LoadFromMemoryAsync (BRINENEX_Encryption.Decryption (read (), wwwFactory.from.assetbundle.name, false));
			if (tmp != null) {
				Action mem = () => {
					Debug.Log ("* get from CreateFrom.Memory @ {0}", tmp.assetBundle);
					(wwwFactory.from as ILoadAssetBundleUser).isDecryptionFinish = true;
					(wwwFactory.from as ILoadAssetBundleUser).assetbundle.assetbundle = tmp.assetBundle;
					// The user's bundle is set before the callback and isLoaded, so pollers that
					// check either the bundle or isLoaded see a complete result.
					createrequest.assetBundle = tmp.assetBundle;
					callback ();
					createrequest.isLoaded = true;
					// read() runs again for this log, so the default reader reads the file a
					// second time.
					Debug.Log ("* loaded at CreateFrom.Memory ...{0}/ {1}/ {2}/ {3}", read ().Length, tmp.progress, tmp.isDone, createrequest.assetBundle);
					tmp = null;
				};
				// The wait runs on the requesting user's MonoBehaviour, so it stops if that object
				// is disabled or destroyed.
				createrequest.from.StartCoroutine (checkReqIsDone (tmp, mem));
			}
		} else {
			Debug.Log ("* not load createrequest");
			callback ();
			createrequest.isLoaded = true;
		}
		return createrequest;
	}
	/// <summary>
	/// Entry point for unencrypted cached loads: marks the user as not decrypting and wraps the
	/// callback so isDone is set when the load chain finishes.
	/// </summary>
	public static CreateRequestFromByte LoadFromLocalCache (WWWFactory wwwFactoryCache, Action callback = null, Action<WWW> onerror = null) {
		if (develop) {
    		Debug.Log ("* start at local .LoadFromLocalCache");
		}
		var createrequest = new CreateRequestFromByte () {
			fromtype = wwwFactoryCache.from.assetbundle.createfrom,
			from = wwwFactoryCache.from,
			order = CreateRequestFromByte.Order.LoadFromLocalCache,
		};
		callback += () => createrequest.isDone = true;
		(wwwFactoryCache.from as ILoadAssetBundleUser).isDecryption = false;
		return Execute_LoadFromLocalCache (createrequest, wwwFactoryCache, callback, onerror);
	}
	/// <summary>
	/// Builds the chain caller's callback, then isCacheLoaded, then isLoaded. The default error
	/// handler runs that same chain, so a failure with no handler still ends the wait. Then it
	/// dispatches by fromtype.
	/// </summary>
	static CreateRequestFromByte Execute_LoadFromLocalCache (CreateRequestFromByte createrequest, WWWFactory wwwFactory, System.Action callback = null, Action<WWW> onerror = null) {
		Action cache_resetcallback = () => {
			var mine = createrequest.from as ILoadAssetBundleUser;
			if (mine != null)
				mine.isCacheLoaded = true;	
			else
				createrequest.from.OnError (string.Format ("don't cast for ILoadAssetBundleUser....\ntype:{0}/ hundle:{1}", createrequest.from.GetType (), mine));
		};
		callback = callback ?? delegate () {
		};
		callback += cache_resetcallback;
		Action goto_isLoaded = () => {
			createrequest.isLoaded = true;
		};
		callback += goto_isLoaded;
		onerror = onerror ?? delegate (WWW w) {
			callback ();
		};
		// E.g. File with onetime true goes through CreateFromWWW, while File with onetime false
		// loads synchronously from disk; Memory and every other value take the memory route.
		switch (createrequest.fromtype) {
		case CreateFrom.File:
			if (wwwFactory.from.assetbundle.onetime) {
				CreateFromWWW (createrequest, wwwFactory, callback, onerror);
			} else {
				CreateFromFile (createrequest, wwwFactory, callback, onerror);
			}
			break;
		case CreateFrom.Memory:
			CreateFromMemory (createrequest, wwwFactory, callback, onerror);
			break;
		case CreateFrom.WWW:
			CreateFromWWW (createrequest, wwwFactory, callback, onerror);
			break;
		default:
			CreateFromMemory (createrequest, wwwFactory, callback, onerror);
			break;
		}
		return createrequest;
	}
	/// <summary>
	/// Reads the whole cached file and loads it asynchronously; a missing file runs the callback at
	/// once with no bundle, and onerror is not called on this route.
	/// </summary>
	static void CreateFromMemory (CreateRequestFromByte createrequest, WWWFactory wwwFactory, System.Action callback = null, Action<WWW> onerror = null) {
		Debug.Log ("* check CreateFrom.Memory : {0}/ {1}/ {2}", createrequest.isDone, createrequest.order, createrequest.assetBundle);
			if (File.Exists (AssetBundleCacheIO.getPath (wwwFactory))) {
				Debug.Log ("* start at CreateFrom.Memory");
				// The reader is reused by the log after loading, so the file is read twice.
				Func<byte[]> read = () => File.ReadAllBytes (AssetBundleCacheIO.getPath (wwwFactory));
				var tmp = AssetBundle.LoadFromMemoryAsync (read ());
				if (tmp != null) {
						Action mem = () => {
							createrequest.assetBundle = tmp.assetBundle;
							callback ();
							Debug.Log ("* loaded at CreateFrom.Memory ...{0}/ {1}/ {2}/ {3}", read ().Length, tmp.progress, tmp.isDone, tmp.assetBundle);
							tmp = null;
						};
						createrequest.from.StartCoroutine (checkReqIsDone (tmp, mem));
				}
			} else {
				Debug.Log ("* not load createrequest");
				callback ();
			}
	}
	/// <summary>
	/// Synchronous load. An empty result calls onerror with null, which getAssetBundleFromByte's
	/// handler sends to the "Load Failed" recovery branch.
	/// </summary>
	static void CreateFromFile (CreateRequestFromByte createrequest, WWWFactory wwwFactory, Action callback = null, Action<WWW> onerror = null) {
		createrequest.assetBundle = AssetBundle.LoadFromFile (AssetBundleCacheIO.getPath (wwwFactory));
		if (!createrequest.assetBundle) {
			Debug.LogError ("assetBundle load error !...{0}", AssetBundleCacheIO.getPath (wwwFactory));
			onerror (null);
			return;
		}
		callback ();
	}
	/// <summary>
	/// Overwrites the bundle's url with the WWW cache path. Except for the getAssetBundleFromByte
	/// order, a cached copy must exist first: the local encrypted file for onetime bundles,
	/// otherwise the cache entry.
	/// </summary>
	static void CreateFromWWW (CreateRequestFromByte createrequest, WWWFactory wwwFactory, Action callback = null, Action<WWW> onerror = null) {
		wwwFactory.from.assetbundle.url = AssetBundleCacheIO.getWWWPath (wwwFactory);
		if (createrequest.order != CreateRequestFromByte.Order.getAssetBundleFromByte) {
			if ((wwwFactory.from.assetbundle.onetime && !AssetBundleCacheIO.localEncExists (wwwFactory.from.assetbundle))
				|| (!wwwFactory.from.assetbundle.onetime && !AssetBundleCacheIO.cacheExists (wwwFactory.from.assetbundle))
			) {
				Debug.Log ("cache missing @ {0}", wwwFactory.from.assetbundle.url);
				onerror (null);
				return;
			}
		}
		Func<WWW> getto = delegate {
			Func<WWW> Get = delegate {
				// Unless USING_ASSETBUNDLE_OPENFROM_WWW is set, the load goes through Unity's
				// versioned cache with a CRC check; otherwise a plain WWW is opened on the url.
				return (!LoaderSetting.instance.USING_ASSETBUNDLE_OPENFROM_WWW) ? WWW.LoadFromCacheOrDownload (wwwFactory.from.assetbundle.url, wwwFactory.ContainsVersion, wwwFactory.ContainsCRC) : new WWW (wwwFactory.from.assetbundle.url);
			};
			var www = Get ();
			www.threadPriority = LoaderSetting.instance.ASSETBUNDLE_PRIORITY_OF_LOCAL;//進捗が見えない
			return www;
		};
		Debug.Log ("start Load at LoadFromLocalCache: {0} / {1}/ {2}", createrequest.from, createrequest.from.name, createrequest.isDone);
		mGUIMessage += string.Format ("     4-2-2-1. LoadFromLocalCache  ...{0}\n", createrequest.fromkey); 
		AssetBundleDLFromXML.instance.StartCoroutine (Get (getto, w => {
			mGUIMessage += string.Format ("     4-2-2-2. LoadFromLocalCache.isDone  ...{0} | w.assetBundle: {1}\n", createrequest.fromkey, w.assetBundle); 
			createrequest.assetBundle = w.assetBundle;
			if (develop) {
    			Debug.Log ("onLoad at LoadFromLocalCache: {0} / {1}/ {2}", createrequest.from, w.assetBundle, createrequest.assetBundle);
			}
			if (!LoaderSetting.instance.USING_ASSETBUNDLE_OPENFROM_WWW) {
				Debug.Log ("<color=#7200FF>wwwFactory.Onetime? : {0} ({1})</color>", wwwFactory.Name, wwwFactory.Onetime);
				Debug.Log ("w.url: {0}\nurl : {1}", w.url, wwwFactory.from.assetbundle.url);
				// Refreshes the cache entry's last-used time for this url and version; onetime
				// bundles are not marked.
				if (!wwwFactory.Onetime)
					UnityEngine.Caching.MarkAsUsed (w.url, wwwFactory.ContainsVersion);
			}
			callback ();
		}, w => {
			Debug.LogWarning ("onError at LoadFromLocalCache: name: {0}, ver.{1} path: {2} \n error: {3}, \n createrequest.order : {4}", createrequest.from.assetbundle.name, createrequest.from.assetbundle.version, createrequest.from.assetbundle.url, w.error, createrequest.order);
			mGUIMessage += string.Format ("     4-2-2-3. LoadFromLocalCache.error  ...{0}\n error: {1}\n", createrequest.fromkey, w.error);
				onerror (w);
		}));
	}
	/// <summary>
	/// Polls the request once per frame, runs the callback once it is done, then yields one more
	/// frame.
	/// </summary>
	static IEnumerator checkReqIsDone (AssetBundleCreateRequest req, Action callback) {
		while (!req.isDone) {
			yield return true;
		}
		callback ();
		yield return true;
	}
	/// <summary>
	/// Runs only when the WWW holds a bundle. Plain bundles go to the callback cast to T; encrypted
	/// ones end with callback(null) and the bundle set on info.From's user. GCCollect runs in both
	/// cases.
	/// </summary>
	IEnumerator ExtensionCoroutineAction<T> (WWW www, Action<T> callback) where T : class {
		mGUIMessage += string.Format ("     4-2-1. ExtensionCoroutineAction ...{0} \b      error:  {1}\n", www.url, www.error);
		if (www.assetBundle != null) {
			if (develop) {
    			Debug.Log ("* call assetbundle. ExtensionCoroutineAction *\n  ...{0}, {1}", wwwFactoryCache.streamtype, wwwFactoryCache.filename);
    			Debug.Log ("* www.assetBundle.mainAsset : {0}", (www.assetBundle.mainAsset == null) ? "empty" : www.assetBundle.mainAsset.name);
			}
			if (wwwFactoryCache.from.assetbundle.createfrom == CreateFrom.NoEncrypt) {
				callback (www.assetBundle as T);
			} else {
			// The main asset is taken as a TextAsset holding the encrypted bundle; its name serves
			// as the decryption key for the non-onetime routes.
			var mainasset_name = www.assetBundle.mainAsset.name;
			var textAsset = www.assetBundle.mainAsset as TextAsset;
			// The closure keeps the TextAsset; Unload(false) leaves already loaded objects alive,
			// so its bytes stay readable after the bundle is unloaded.
			wwwFactoryCache.getbyte = () => textAsset.bytes;
			www.assetBundle.Unload (false);
			mGUIMessage += string.Format ("     4-2-2. www.assetBundle unloading / {0}, status: {1}\n", wwwFactoryCache.from.assetbundle.name, !www.assetBundle);
			while (www.assetBundle) {//無いと次のロードできない
				Debug.Log ("     4-2-11. www.assetBundle unloading / {0}, status: {1}\n", mainasset_name, !www.assetBundle);
				yield return true;
			}
			www.Dispose ();
			www = null;
			CreateRequestFromByte request;
			// Onetime bundles get an encrypted local file written by StoreEnc and are then loaded
			// through LoadFromLocalEnc, which decrypts with the bundle name.
			if (wwwFactoryCache.from.assetbundle.onetime) {
				mGUIMessage += string.Format ("     4-2-3. ExtensionCoroutineAction ...is onetime @ {0}\n", wwwFactoryCache.from.assetbundle.name);
				var result = AssetBundleCacheIO.StoreEnc (wwwFactoryCache);
				mGUIMessage += string.Format ("     4-2-4. ExtensionCoroutineAction ...is cache store waiting.../ {0}\n         path: {1}\n", wwwFactoryCache.from.assetbundle.name, AssetBundleCacheIO.cacheFilePath(wwwFactoryCache.from.assetbundle,true));
				while (!result.isFinish) {
					Debug.Log ("cacheExists... {0}, {1}, {2}, {3}"
						, wwwFactoryCache.from.assetbundle.name, wwwFactoryCache.from.assetbundle.onetime, AssetBundleCacheIO.cacheExists (wwwFactoryCache.from.assetbundle), AssetBundleCacheIO.cacheFilePath (wwwFactoryCache.from.assetbundle, true));
					yield return true;
				}

				mGUIMessage += string.Format ("     4-2-5. ExtensionCoroutineAction ...is cache stored / {0}\n", wwwFactoryCache.from.assetbundle.name);
				// The data is only stored: the request is created already done and the user is
				// marked cache-loaded, so no bundle is assigned.
				if (wwwFactoryCache.from.assetbundle.isIfDownloadNotLoad) {
					request = new CreateRequestFromByte () {
						from = info.From,
						isDone = true
					};
					(info.From as ILoadAssetBundleUser).isCacheLoaded = true;
					mGUIMessage += string.Format ("     4-2-6. isAllDownload ... {0}\n", request.assetBundle);
				} else {
				// Passing getbyte reuses the in-memory encrypted bytes instead of reading the
				// just-stored file back.
				request = LoadFromLocalEnc (wwwFactoryCache, read: wwwFactoryCache.getbyte);
				mGUIMessage += string.Format ("     4-2-7. LoadFromLocalEnc ... {0}\n", request.assetBundle);
				// Ends once a bundle is recorded or isLoaded is set; a missing encrypted file sets
				// isLoaded with no bundle.
				while (!request.assetBundle && !request.isLoaded) {
					mGUIMessage += string.Format ("     4-2-9. ExtensionCoroutineAction ...result is null / assetBundle: {0} \n", request.assetBundle);
					yield return true;
				}
				}
			} else {
				// Both branches keep the raw bytes on the request and swap getbyte for a closure
				// that decrypts them with the main asset's name; setFromByteOnly stores without
				// loading.
				if (wwwFactoryCache.from.assetbundle.isIfDownloadNotLoad) {
					(info.From as ILoadAssetBundleUser).isDecryption = true;
					request = new CreateRequestFromByte () {
						order = CreateRequestFromByte.Order.setFromByteOnly,
						from = info.From,
						frombyte = wwwFactoryCache.getbyte(),
						fromkey = mainasset_name,
						fromtype = wwwFactoryCache.from.assetbundle.createfrom,
					};
					wwwFactoryCache.getbyte = () =>{ return BRINENEX_Encryption.Decryption(request.frombyte, request.fromkey, false); };
					Debug.Log("[AssetBundle] ExtensionCoroutineAction.Decryption key={0}", mainasset_name);
					// The load coroutine is stepped inline, so it shares this coroutine's frames.
					var load = getAssetBundleFromByte (request);
					while (load.MoveNext ()) {
						yield return true;
					}
					// Set here because this request did not pass through an entry point that wraps
					// the callback.
					request.isDone = true;
				} else {
					(info.From as ILoadAssetBundleUser).isDecryption = true;
					request = new CreateRequestFromByte () {
						order = CreateRequestFromByte.Order.getAssetBundleFromByte,
						from = info.From,
						frombyte = wwwFactoryCache.getbyte(),
						fromkey = mainasset_name,
						fromtype = wwwFactoryCache.from.assetbundle.createfrom,
					};
					wwwFactoryCache.getbyte = () =>{ return BRINENEX_Encryption.Decryption(request.frombyte, request.fromkey, false); };
					Debug.Log("[AssetBundle] ExtensionCoroutineAction.Decryption key={0}", mainasset_name);
					var load = getAssetBundleFromByte (request);
					while (load.MoveNext ()) {
						yield return true;
					}
					request.isDone = true;
					while (!request.assetBundle && !request.isLoaded) {
						mGUIMessage += string.Format ("     4-2-10. ExtensionCoroutineAction ...result is null / assetBundle: {0} \n", request.assetBundle);
						yield return true;
					}
				}
			}
			// On the LoadFromLocalEnc route, isDone comes from its wrapped callback; the other
			// routes have set it already.
			while (!request.isDone) {
				yield return true;
			}
			// Drops the byte references so the data can be collected by the GCCollect below.
			textAsset = null;
			wwwFactoryCache.getbyte = null;
			mGUIMessage += string.Format ("     4-2-12. ExtensionCoroutineAction.finish  ...{0}/ assetBundle: {1} \n", request.isDone, request.assetBundle);
			(info.From as ILoadAssetBundleUser).isDecryptionFinish = true;
			(info.From as ILoadAssetBundleUser).assetbundle.assetbundle = request.assetBundle;
			Debug.Log ("************** set store caching ************ \npath: {0}\n assetbundle: {1}", info.From.path, info.From.assetbundle.assetbundle);
			// Encrypted bundles reach the caller as null; the loaded bundle is on the user object
			// set just above.
			callback ((T)(object)null);
			// Dispose writes null into the shared entry keyed by this bundle name, after the
			// bundle was copied to the user above.
			request.Dispose ();
			request = null;
			}
			var r = AssetBundleDLFromXML.GCCollect (2);
			while (!r.isFinish) {
				yield return true;
			}
		}
	}

	/// <summary>
	/// Reading mainAsset inside try catches any exception, including one from a missing bundle, and
	/// reports its text through onerror.
	/// </summary>
	protected override void ExecuteAction<T> (Action<T> callback, Action<string> onerror, WWW www) {
		try {
			var check = www.assetBundle.mainAsset;
		} catch (System.Exception e) {
			onerror(string.Format("www.assetBundle.mainAsset is error! \n{0}", e.ToString()));
			return;
		}
		// Encrypted types need a main asset because it carries the encrypted bytes; NoEncrypt
		// bundles may have none.
		if(wwwFactoryCache.from.assetbundle.createfrom != CreateFrom.NoEncrypt){
			if (www.assetBundle == null || www.assetBundle.mainAsset == null) {
				onerror("www.assetBundle.mainAsset is null!");
				return;
			}
		}
		// The coroutine runs on the BackGroundFrame instance.
		LocationEntityBase<BackGroundFrame>.getInstance ().StartCoroutine (ExtensionCoroutineAction<T> (www, callback));
	}

	/// <summary>
	/// Only already, crcmismatch, rebuild and already_file have matching text in errors.
	/// </summary>
	public enum Error {
		none,
		already,
		crcmismatch,
		rebuild,
		already_file,
	}
	public enum progress {
		Decryption,
		Encryption,
		Loading,
		Caching,
	}
}
