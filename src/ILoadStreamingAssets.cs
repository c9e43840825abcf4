/*
 * Fetches streamed data, either as a WWW request or as text read from a release asset bundle,
 * hands it to subclass parsers, and reports progress, load state and errors back to the requesting
 * object in info.From. Get<T> is a coroutine, and info must be set through setFromInfo before it
 * runs. It connects through the factory, polls the request until it finishes, fails or stalls past
 * a timeout, and then lets parser<T> pick among the error, parse and exhausted-loop paths.
 * LoadStreamAccessManager keeps a static queue of users on a LoadStreamHundles component and runs
 * one coroutine that starts the head user, waits for it to report loaded and then moves on to the
 * next. LoadStreamPolling schedules a user component to be destroyed and re-added on its game
 * object after an interval.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public abstract class ILoadStreamingAssets {
	public Action delegete_loading = delegate { };
	public Action delegete_finish = delegate { };

	public ILoadStreamInfo info;
	public WWWFactory wwwFactoryCache;
	public WWW wwwResult;

	public static List<Type> HiddenLoadingList = new List<Type>();

	public static bool develop{ get { return LoaderSetting.instance.Debug_LoadStreaming;}}

	UILabel progress_view_object {
		get {
			return LocationEntityBase<BackGroundFrame>.getInstance().progress_view_object;
		}
	}

	bool isHiddenLoading(object datatype){
		// The cast turns a non-Type argument into null, so such values match only if the list
		// itself holds null.
		if (HiddenLoadingList.Contains(datatype as Type)) {
			return true;
		}
		return false;
	}

	public virtual void setProgress(float v){
		if(progress_view_object != null){
			// The fraction is scaled to a whole percent, so a value of 0.456 is shown as 45.
			progress_view_object.text = string.Format(LoaderSetting.download_progress_format,(int)(v * 100));
		}
	}

	public virtual void clearProgress(){
		if(progress_view_object != null){
			progress_view_object.text = null;
		}
	}

	/// <summary>
	/// Each call that is not for a hidden type adds another pair of LoadBase.isLoading handlers.
	/// Repeated calls therefore raise the loading flag once per registration.
	/// </summary>
	public virtual ILoadStreamingAssets setDelegete(object datatype){
		if (isHiddenLoading(datatype)) return this;
		delegete_loading += () => {
			LoadBase.isLoading(true,datatype);
		};
		delegete_finish += () => {
			LoadBase.isLoading(false,datatype);
		};
		return this;
	}

	public virtual ILoadStreamingAssets setFromInfo(ILoadStreamInfo _info){
		info = _info;
		return this;
	}

	[SerializeField] string post,resp;

	protected abstract void ExecuteAction<T>(Action<T> callback,Action<string> onerror,WWW www) where T : class ;

	protected abstract void ExecuteAction<T>(Action<T> callback,string str) where T : class ;

	string mGUIMessage { 
		get { return !AssetBundleDLFromXML.instance ? string.Empty : AssetBundleDLFromXML.instance.mGUIMessage; }
		set { 
			if(AssetBundleDLFromXML.instance) AssetBundleDLFromXML.instance.mGUIMessage = value;
		}
	}
	public IEnumerator Get<T>(WWWFactory wwwfactory) where T : class {
		wwwFactoryCache = wwwfactory;
		Func<bool> isAssetBundle = () => (wwwfactory.streamtype == LoaderSetting.pathType.AssetBundleFromLocal || wwwfactory.streamtype == LoaderSetting.pathType.AssetBundleFromWWW);

		// Reports the error, ends the loading state and clears the label. A completed asset bundle
		// held by the result is unloaded together with its loaded objects, so the next request
		// downloads it again.
		var _onerror = new Action<string>((string message) =>{
			info.From.OnError(message);
			delegete_finish();
			clearProgress();
			if(wwwResult != null){
				if(isAssetBundle() && wwwResult.isDone && wwwResult.assetBundle)
				{
					Debug.LogWarning("OnError  Unload AssetBundle ...wwwResult.assetBundle : {0}",wwwResult.assetBundle);
					wwwResult.assetBundle.Unload(true);//RE-DOWNLOAD
				}
			}
			wwwfactory.Dispose();
			wwwfactory = null;
		});
		var _callback = new Action<T>((T response) =>{
			info.From.setParams<T>(response);
			info.From.OnLoad();
		});
		var _progress = new Action<float>((float p) => {info.From.progress = p;});
		// Runs after a successful parse and also when no response arrives, so the object is marked
		// loaded in both cases.
		var _finalize = new Action(()=>{
			info.From.setLoaded(true);
			delegete_finish();
			clearProgress();
			wwwfactory.Dispose();
			wwwfactory = null;
		});

		info.From.starttime = Time.realtimeSinceStartup;

		// This local is reset just before parsing, and the lambda reads it at call time, so
		// parsetime measures only the parse.
		float starttime = Time.realtimeSinceStartup;
		var _callback_callback = new Action<T>((T response) =>{
			_callback(response);
			_finalize();
			info.From.parsetime = Time.realtimeSinceStartup - starttime;
		});


		// The release-bundle path loads a TextAsset from the bundle and never touches WWW, so
		// delegete_loading is not fired. Json streams go through GetWWWText, which may run on a
		// thread, while other types pass the asset text straight to the subclass.
		if(LoaderSetting.InAssetBundle.Contains(wwwfactory.streamtype) && LoaderSetting_Method.IS_RELEASE_BUNDLE)
		{
			var loader = new  FactoryAssetFromAssetBundle<TextAsset>();
			//get-assetbundle
			var loaderhundle = loader.loadAsync(wwwfactory.assetbundlename,wwwfactory.filename,true,true);
			while(loaderhundle.MoveNext()) yield return true;
			while(!loader.isLoaded) yield return true;

			Func<string> send = () => (loader.LoadAsyncResult)? loader.LoadAsyncResult.text : null;

			// This result object is shared with GetWWWText and OnWWWTextReady, so it must exist
			// before either one runs.
			getwww_threadresult = new ThreadAction.ThreadResult(wwwfactory.filename);
			OnWWWTextReadyAction = () => {
				if(getwww_threadresult.item != null)
				{
					this.ExecuteAction(_callback_callback,getwww_threadresult.item as string);
				}else{
					_onerror("null response");
				}
			};
			if (wwwfactory.streamtype == LoaderSetting.pathType.Json) {
				wwwFactoryCache.from.StartCoroutine (GetWWWText (send (), OnWWWTextReady, _onerror));
			} else {
				getwww_threadresult.item = send ();
				OnWWWTextReadyAction ();
			}

			yield break;
		}

		if(wwwfactory.from.assetbundle != null)
		{
			mGUIMessage += string.Format("     4-1-1. wwwfactory.Connect() ...{0}  |  {1}\n",wwwfactory.Name,wwwfactory.filename);
		}
		// Connect is driven step by step here rather than started as a separate coroutine, so it
		// finishes before polling begins.
		var wwfactoryconnect = wwwfactory.Connect();
		while (wwfactoryconnect.MoveNext()) yield return true;
		Func<bool> connecting = delegate { return wwwfactory.wwwResponse == null; };
		if(wwwfactory.from.assetbundle != null)
		{
			mGUIMessage += string.Format("     4-1-3. connecting. ...{0}  |  {1}\n",wwwfactory.Name,wwwfactory.filename);
		}
		// Steps while wwwResponse is still null. The check below handles a loop that ends with no
		// response.
		var connectloop = new TryLoop().setMethod(connecting);
		while (connectloop.Next()) yield return true;
		if(wwwfactory.from.assetbundle != null)
		{
			mGUIMessage += string.Format("     4-1-4. wwwfactory.Connect() ...{0}  |  {1}\n",wwwfactory.Name,wwwfactory.filename);
		}
		
		// With no response, the object is marked loaded without OnLoad or OnError being called.
		if (wwwfactory.wwwResponse == null) {
			if (develop) Debug.LogError ("wwwResponse is Null!  at {0}", wwwfactory.filename);
			mGUIMessage += string.Format("     4-1-2-9. wwwfactory.Connect() ...null wwwResponse\n");
			_finalize();
			yield break;
		}


			

		//Access-accesscontents
		wwwResult = wwwfactory.wwwResponse;
		delegete_loading ();
		float last_progress_time = Time.realtimeSinceStartup;
		float last_progress_value = 0.0f;
		// The stall clock restarts whenever progress changes. With a 10 second timeout and
		// progress stuck at 0.3 since t=5, this turns true after t=15, but only for stream types
		// and files that isWwwAccessContents accepts.
		Func<bool> isTimeout = () => {
			if(last_progress_value != wwwResult.progress){
				last_progress_time = Time.realtimeSinceStartup;
				last_progress_value = wwwResult.progress;
			}
			return (Time.realtimeSinceStartup - last_progress_time > LoaderSetting.instance.ACCESS_API_TIMEOUT) 
				&& LoaderSetting_Method.isWwwAccessContents(wwwfactory.streamtype,wwwfactory.filename);
		};
		// Each step reports progress, and stepping continues only while the request has not
		// stalled, has no error and is not done.
		var loop = new TryLoop().setMethod(
			() => {
				_progress(wwwResult.progress);
				return !isTimeout ()
					&& (wwwResult.error == null)
						&& !wwwResult.isDone;
			}
		);
		while (loop.Next()) {
			yield return true;
		}
		if(wwwfactory.from.assetbundle != null)
		{
			mGUIMessage += string.Format("     4-1-3. www.isDone ...{0}  |  {1} | isDone: {2} | error: {3}\n",wwwfactory.Name,wwwfactory.filename,wwwfactory.wwwResponse.isDone,wwwfactory.wwwResponse.error);
		}

		// loadtime covers the span from the first starttime through connecting and downloading.
		info.From.loadtime = Time.realtimeSinceStartup - info.From.starttime;

		//Exception
		if (isTimeout()) {
			var mes = string.Format ("Time-out of the API in the application. \n{0}, {1}\n {2}", wwwfactory.streamtype, wwwResult.url, post);
			Debug.LogWarning (mes);
			_onerror (mes);

		} else {
			//Parsing
			starttime = Time.realtimeSinceStartup;
			parser<T> (wwwfactory, _callback_callback, _onerror);
		}
			

		yield break;
	}

	/// <summary>
	/// Fills the post field with the form fields of an http request, and the timeout and error
	/// messages include that field.
	/// </summary>
	void accessLog(WWWFactory wwwfactory){
		//Log
		if (develop && LoaderSetting_Method.isLoadStreamingDebugType(wwwfactory)) {
			Debug.Log ("<color=#ffff00>@access</color>\n{0}", wwwResult.url);
			if (wwwResult.url.StartsWith ("http") 
				&& wwwfactory.form_collection != null 
				&& wwwfactory.form_collection.Count > 0) {
				post = string.Join (",\n", wwwfactory.form_collection.Select (c => string.Format (" {0}={1}", c.Key, c.Value)).ToArray ());
				Debug.LogWarning ("<color=#ffff00>@post</color>\n{0}", post);
			}
		}
	}

	/// <summary>
	/// Chooses one outcome: an error message when the request failed, a subclass parse when it is
	/// done, or a loop-limit error when it is neither.
	/// </summary>
	void parser<T>(WWWFactory wwwfactory,Action<T> _callback,Action<string> _onerror) where T : class{
		string _resp = null;
		// Headers are joined lazily and cached in _resp, so debug logging and error messages reuse
		// one string.
		Func<string> responseHeaders = () => {
			if (string.IsNullOrEmpty (_resp) && wwwResult.isDone && wwwResult.responseHeaders.Count > 0) {
				_resp = string.Join ("\n, ", wwwResult.responseHeaders.Select (c => string.Format (" {0}={1}", c.Key, c.Value)).ToArray ());
			}
			return _resp;
		};
		if (develop && LoaderSetting_Method.isLoadStreamingDebugType (wwwfactory)) {
			Debug.Log ("<color=#ffff00>@response</color>\n{0}\n isDone : {1}\n error:{2}", wwwResult.url, wwwResult.isDone, !wwwResult.isDone ? "empty" : wwwResult.error);
			Debug.Log ("<color=#ffff00>@responseHeaders</color>\n{0}", responseHeaders ());
		}

		//if Error
		if(wwwResult.error != null)
		{
			_onerror (string.Format("{0} \n\npost---------\n{1}\n\nmessage---------\n{2}\n\nurl---------\n{3}",responseHeaders(),post,wwwResult.error,wwwResult.url));
		}
		//Done
		else if(wwwResult.isDone)
		{
			try{

				//Log
				if (develop && LoaderSetting_Method.isLoadStreamingDebugType (wwwfactory)){
					if (wwwResult.assetBundle == null && !string.IsNullOrEmpty (wwwResult.text)) {
						// For a 25000 character body maxC is 2, so without the large-string flag
						// only one slice is logged, followed by the too-large warning.
						int MULTILOG = 9999;
						int TARGETSTR_LENGTH = wwwResult.text.Length;
						int c = 0;
						int maxC = (int)(wwwResult.text.Length / MULTILOG);
						int LOG_STRING_LENGTH = TARGETSTR_LENGTH;
						if(wwwResult.text.Length > MULTILOG) LOG_STRING_LENGTH = MULTILOG;
						while(true){
							Debug.LogWarning ("<color=#ffff00>@responseBody</color>\n{0}", wwwResult.text.Substring(c++*(LOG_STRING_LENGTH-1), LOG_STRING_LENGTH));
							if(maxC > c && LoaderSetting.instance.Debug_LoadStreaming_LargeString){
								continue;
							}
							if(maxC > c){
								Debug.LogWarning("Log string to Large! at {0}",typeof(T));
							}
							break;
						}
					}
				}
				// Exceptions thrown by the subclass parser are caught below and turned into an
				// _onerror call.
				ExecuteAction (_callback,_onerror,wwwResult);
			}
			catch(Exception e)
			{
				Debug.LogError ("Exception \n{0}", e);

				Debug.LogWarning("error! ...from ExecuteAction this: {0}\ncallback: {1}\ntypeof: {2}",this,_callback,typeof(T));
				_onerror(string.Format(" ... {0}\n post : \n{1}\n response : \n{2}",post,responseHeaders(),e)) ;
			}
		}else{
			// Reached when polling stopped while the request was neither failed nor done.
			_onerror("TryLoop Maximum!");
		}
	}

	/// <summary>
	/// Standalone fetch helper that waits for the cache system, then polls the WWW that getwww
	/// returns. That WWW is disposed after callback or error returns, so neither should keep it.
	/// </summary>
	public static IEnumerator Get(Func<WWW> getwww,Action<WWW> callback,Action<WWW> error){
		while(!Caching.ready) yield return true;

		var www = getwww();
		var loop = new TryLoop().setMethod(
			() => {
				return (www.error == null) && !www.isDone;
			}
		);
		while (loop.Next()) yield return true;

		if(www.error != null)
		{
			Debug.LogWarning(string.Format("{0} ... {1}\n{2}",null,www.error,www.url));
			error(www);
		}
		else if(www.isDone)
		{
			try{
				callback(www);
			}catch(Exception e)
			{
				Debug.LogWarning("error! ...from execute {0}",e) ;

				error(www);
			}
		}else{
			Debug.LogWarning("TryLoop Maximum!");
			error(www);
		}

		if (www != null)
		{
			www.Dispose();
			www = null;
		}
	}

	/// <summary>
	/// Converts str into getwww_threadresult.item, on a worker thread when USE_THREAD_ACTION is
	/// set, then calls callback. Empty input leaves isNull true, so onerror receives the message of
	/// the thrown exception, or the exception propagates if no handler was given.
	/// </summary>
	protected IEnumerator GetWWWText(string str,Action callback,Action<string> onerror = null)
	{
		bool isNull = true;
		if (!string.IsNullOrEmpty (str)) {
			if (LoaderSetting.instance.USE_THREAD_ACTION) {
				isNull = false;
				getwww_threadresult.checkItem = true;
				getwww_threadresult.job = () => {
					getwww_threadresult.item = LoaderSetting_Method.GetWWWText(str);
					isNull = string.IsNullOrEmpty(getwww_threadresult.item as string);
				};
				Action<string> dummy = (string s) => {
				};
				ThreadAction.StartCoroutineAsync<string>(typeof(ILoadStreamingAssets), getwww_threadresult.job, dummy, ref getwww_threadresult);

				// Exits when the thread result reports loaded or when the job has found an empty
				// result.
				while(!getwww_threadresult.isLoaded && !isNull)
				{
					yield return true;
				}
			} else {
				getwww_threadresult.item = LoaderSetting_Method.GetWWWText (str);
				isNull = string.IsNullOrEmpty (getwww_threadresult.item as string);
			}
		}
		try{
			if(isNull)
			{
				Debug.LogWarning("[catch Exception] string is null @ {0}",wwwFactoryCache.filename);
				throw new Exception();
			}
			callback();
		}catch(Exception e){
			if(onerror != null)
			{
				onerror(e.Message);
			}else{
				throw new Exception();
			}
		}
		yield break;
	}

	protected Action OnWWWTextReadyAction;
	protected ThreadAction.ThreadResult getwww_threadresult;
	/// <summary>
	/// Runs the stored text action. A failure is logged with the raw item text and then rethrown as
	/// a new exception.
	/// </summary>
	protected void OnWWWTextReady()
	{
		try{
			OnWWWTextReadyAction();
		} catch(Exception e){
			Debug.LogError("ExecuteAction. parse error! \n---------\n{0} \n\n--------------\n{1}",getwww_threadresult.item as string ,e);
			throw new Exception();
		}
	}
}

public class LoadStreamAccessManager : MonoBehaviour{
	static LoadStreamHundles managerStatic;

	static string loading = "LoadStreamAccessManager";

	static GameObject managerPlace{get{return LocationEntityBase<BackGroundFrame>.getInstance().gameObject;}}
	/// <summary>
	/// The queue lives on a LoadStreamHundles component added lazily to the background frame
	/// object, so it survives when a manager component is replaced.
	/// </summary>
	static List<ILoadStreamUser> hundle{
		get{
			if (managerStatic == null) {
				managerStatic = managerPlace.AddComponent<LoadStreamHundles> ();
			}
			return managerStatic.hundle;
		}
	}

	/// <summary>
	/// With no background frame instance, this reports that loading is still in progress.
	/// </summary>
	public static bool isLoading(){
		if (LocationEntityBase<BackGroundFrame>.getInstance() == null)  return true;
		return hundle.Count > 0;
	}

	/// <summary>
	/// Drops the running manager component and the queue component, and resets the loading flag
	/// that AddInstance set.
	/// </summary>
	public static void Clear(){
		if (managerPlace != null) {
			
			Debug.Log("<color=#fff000>call ..LoadStreamAccessManager.hundle.Clear</color>");
			var com = managerPlace.GetComponent<LoadStreamAccessManager>();
			if(com != null){
				LoadBase.isLoading (false,loading);
				Destroy(com);
			}
			
			Destroy (managerStatic);
			managerStatic = null;
		}
	}

	/// <summary>
	/// A fast-load user goes before the first non-fast user, so [F, F, N] becomes [F, F, new, N],
	/// and it is appended when every entry is fast. When the queue becomes length 1, a fresh
	/// manager component is created and its coroutine is started.
	/// </summary>
	public static void AddInstance(ILoadStreamUser h){
		LoadBase.isLoading (true,loading);

		lock (hundle) {

			if (h.isFastLoad ()) {
				int addP = hundle.Count;
				if (hundle.Count > 0) {
					for (int i = 0; i < hundle.Count; i++) {
						if (!hundle [i].isFastLoad ()) {
							addP = i;
							break;
						}
					}
				}

				hundle.Insert (addP, h);
			} else {
				hundle.Add (h);
			}

			if (hundle.Count == 1) {
				var com = managerPlace.GetComponent<LoadStreamAccessManager>() as LoadStreamAccessManager;
				if (com != null) {
					Destroy (com);
				}
				var c = managerPlace.AddComponent<LoadStreamAccessManager> ();
				c.StartCoroutine (c.ApiSingleAccessCoroutine ());
			}

		}
	}

	
	public string AccessMonitor;
	public string AccessLog;
	public string error;
	public static bool develop;

	/// <summary>
	/// Serves one user at a time. An unstarted head is told to Load, and a head that reports loaded
	/// is removed so the next user starts on a later frame.
	/// </summary>
	IEnumerator ApiSingleAccessCoroutine()
	{
		var loop = new TryLoop(0).setMethod(
			() => {
				return hundle.Count > 0;
			}
		);
		while (loop.Next()) {
				if (develop) {
					AccessMonitor = string.Format ("access ...loop: {0}, hundle.count: {1}", loop.count, hundle.Count);
				}

						for (int i = 0; i < hundle.Count; i++) {
							// Entries of destroyed users are dropped so that the head taken below
							// refers to a live user.
							if (hundle.ElementAt (i) == null) {
								hundle.RemoveAt (i);
							}
						}
						if(hundle == null || hundle.Count == 0)
						{
							break;
						}

						ILoadStreamUser h = hundle.First ();
						if (h != null) {
							if (develop) {
								AccessLog = string.Format ("...check at {0}, h.isStarted()?{1}, h.isLoaded()?{2}", h.GetType (), h.isStarted (), h.isLoaded ());
							}
							if (develop) {
								error = (string)h.error;
							}

							if (!h.isStarted ()) {
								if (develop) {
									AccessLog = string.Format ("Load at {0}", h.GetType ());
								}
								h.Load ();
							} else if(h.isLoaded ()) {
								if (develop) {
									AccessLog = string.Format ("Remove at {0}", h.GetType ());
								}
								hundle.Remove (h);
								// The loading flag is cleared as soon as the last user leaves,
								// before the loop condition ends the coroutine.
								if (hundle.Count == 0) {
									LoadBase.isLoading (false,loading);

								}
							}
						}
				yield return true;
				}
		if (develop) {
			AccessLog = string.Format ("finish");
		}
		// The component destroys itself, and AddInstance creates a new one when the queue fills
		// again.
		LoadBase.isLoading (false,loading);
		Destroy (this);

		yield break;
	}
}



[System.Serializable]
public class LoadStreamHundles : MonoBehaviour{
	[SerializeField]public List<ILoadStreamUser>hundle = new List<ILoadStreamUser>();
}

public class LoadStreamPolling{
	/// <summary>
	/// Restarts a user by destroying its component immediately and adding a new component of the
	/// same type to the same game object.
	/// </summary>
	static Action getAction<T>(T user) where T : ILoadStreamUser {
		return () => {
			if(user != null) {
				var target = user.gameObject;
				GameObject.DestroyImmediate(user);
				if(target != null){
					target.AddComponent<T>();
				}
			}
		};
	}

	public static void Create<T>(T user,float interval = 0f) where T : ILoadStreamUser {
		Debug.Log("polling next access... {0}, {1} seconds\nuri :: {2}",typeof(T),interval,LoadUri.getUriName(user.transform));
		// The restart action is queued to run after interval seconds.
		QueboxCollection.Que.Add(new QueEntity_Default(getAction(user)),interval,true);
	}
}
