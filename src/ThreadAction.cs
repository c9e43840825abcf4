/*
 * Runs a job either on a background Thread or step by step in Unity's frame loop, chosen per
 * caller type from LoaderSetting. StartCoroutineAsync wraps the job as an enumerator, and
 * ThreadResult.Set builds the enumerator that drives it. That enumerator is then added to the list
 * of the ThreadActionManager component. Update advances each entry once per frame and drops
 * finished ones, so the callback always runs from Update after the job ends. It receives
 * result.item cast to T, or default(T) when item is null.
 */
using UnityEngine;

using System;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

public class ThreadAction {
	
	private static void unhandleException (object sender, UnhandledExceptionEventArgs e) {
		try {
			Exception ex = (Exception)e.ExceptionObject;
			// Logs the message and sender, then throws a new exception from the finally block.
			UnityEngine.Debug.LogWarning(string.Format("[Thread.exception]\n{0}\n\n[sender]\n{1}", ex.Message, sender));
		}finally {
			throw new Exception();
		}
	}

	private static IEnumerator JobEnumeretor(Action job) {
		// The whole job runs on the first MoveNext, and the enumerator ends after one more step.
		job();
		yield return true;
	}

	public static void StartCoroutineAsync<T>(Type from, Action job, Action<T> callback, ref ThreadResult result, int interval = 0) {
		StartCoroutineAsync<T>(from, JobEnumeretor(job), callback, ref result, interval);
	}

	public static void StartCoroutineAsync<T>(Type from, IEnumerator enumrator, Action<T> callback, ref ThreadResult result, int interval = 0) {
		ThreadResult entry = result.Set<T>(from, callback, enumrator, interval);
		ThreadActionManager.getInstance().entry.Add(entry);
	}

	public static void Reset () { ThreadActionManager.Reset(); }

	[System.Serializable]
	public class ThreadResult {
		[SerializeField] private object _item;
		[SerializeField] private Type _type;
		[SerializeField] public string typename;
		[SerializeField] public bool isLoaded;
		public bool checkItem;
		public Action job;
		public string name;
		public bool threadend;
		public Thread thread;
		public IEnumerator myEnumrator;

		public ThreadResult (Type t) { type = t; }
		public ThreadResult (string t = null) { typename = t; }

		public object item { 
			get { return _item; } 
			set { _item = value; }
		}
		public Type type { 
			get { return _type; } 
			set { _type = value; typename = value.ToString(); }
		}

		public ThreadResult Set<T>(Type from, Action<T> callback, IEnumerator enumrator, int interval) {
			// from.ToString() must match a THREAD_TYPES name; typeof(Logger) needs a member named
			// "Logger".
			LoaderSetting.THREAD_TYPES Tf = ((LoaderSetting.THREAD_TYPES)Enum.Parse(typeof(LoaderSetting.THREAD_TYPES), from.ToString()));
			if(LoaderSetting.instance == null) return null;
			if(LoaderSetting.instance.USE_THREAD_ACTION && LoaderSetting.instance.USE_THREAD_TYPES.Contains(Tf)) {
				thread = new Thread(()=>{
					// Sleeps interval milliseconds between steps; threadend tells the main-thread
					// coroutine the work is done.
					while (enumrator.MoveNext()) {
						Thread.Sleep(interval);  
					}
					threadend = true;
				});
				// The thread is not started here; checkcoroutine starts it on its first MoveNext
				// inside Update.
				myEnumrator = checkcoroutine<T>(callback);
			}else{
				myEnumrator = checkcoroutineSync<T>(enumrator, callback);
			}
			return this;
		}

		private IEnumerator checkcoroutineSync<T> (IEnumerator enumrator, Action<T> callback) {
			// Without a thread, the job advances one step per frame on the main thread.
			while (enumrator.MoveNext()) {
				yield return true;
			}
			callback.Invoke(item!=null ? (T)item : default(T));
			isLoaded = true;
		}

		private IEnumerator checkcoroutine<T> (Action<T> callback) {
			thread.Start();
			while(!threadend) {
				yield return true;
			}
			callback.Invoke(item!=null ? (T)item : default(T));
			isLoaded = true;
			yield return true;
		}
	}

	public class ThreadActionManager : MonoBehaviour {
		private static object lockobject = new object();
		private static ThreadActionManager instance;
		private static Thread thread;
		public List<ThreadResult> entry = new List<ThreadResult>();

		public static ThreadActionManager getInstance () {
			lock(lockobject) {
				// If boot objects are missing, it warns and returns whatever instance exists. The
				// first successful call hooks the exception handler and attaches the component,
				// and this happens again after each Reset.
				if(!OnBoot.instance || !LoaderSetting.instance.ApplicationThreadObject) {
					Debug.LogWarning("empty of thread object"); 
				}else if(instance == null) {
					System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler (unhandleException);
					instance = LoaderSetting.instance.ApplicationThreadObject.AddComponent<ThreadActionManager>();
				}
				return instance;
			}
		}

		public static void Reset () {
			// Destroying the component also drops any pending entries.
			if(instance) UnityEngine.Object.Destroy(instance);
			instance = null;
		}

		void Update () {
			lock(entry) {
				for(var i=0; i<entry.Count; i++) {
					bool exist = entry[i].myEnumrator.MoveNext();
					// After RemoveAt, the entry that moves into slot i is skipped until the next
					// frame.
					if(!exist) entry.RemoveAt(i);
				}
			}
		}
	}
}
