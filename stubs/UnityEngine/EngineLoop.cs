// Stand-in for the game engine (UnityEngine): the frame loop that the engine runs on its own.
// The host program and the tests drive it: Step() runs one frame, Run()/RunUntil() run many.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// every frame advances the clock by this much (scaled by Time.timeScale)
		public const float FrameTime = 1f / 30f;

		// slack when comparing the clock with a due time
		const double Epsilon = 1E-05;

		// realtime runs may go up to this many times faster than the wall clock, but 1x while
		// a WWW request is in flight (a test run sets it; 1 keeps the host in real time)
		public static float TimeWarp = 1f;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public double time;
			public bool cancelled;
		}

		class PendingDestroy
		{
			public Object obj;
			public double time;
		}

		class PendingOperation
		{
			public AsyncOperation operation;
			public int frame;
			public Action onDone;
		}

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static readonly List<PendingOperation> s_Operations = new List<PendingOperation>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static bool s_InStep;
		static bool s_QuitNotified;
		static int s_FixedSerial;
		static int s_EndOfFrameSerial;
		internal static string s_ActiveScene = "";

		// The public calls -----------------------------------------------------------------------

		// Runs one frame: Start, FixedUpdate, Update, invokes, coroutines, LateUpdate, destruction, end of frame.
		public static void Step()
		{
			if (s_InStep) return;
			s_InStep = true;
			try
			{
				Time.s_FrameCount++;
				// Every frame counts exactly FrameTime of simulated time, whatever the wall clock
				// did. Unity instead measures deltaTime from the real length of each frame; a
				// realtime run here only paces the frames to match.
				Time.s_UnscaledDeltaTime = FrameTime;
				Time.s_UnscaledTime += FrameTime;
				Time.s_DeltaTime = FrameTime * Time.timeScale;
				Time.s_Time += (double)FrameTime * Time.timeScale;

				RunStarts();
				RunFixedUpdates();
				// This runs once per frame, after all of the frame's fixed steps, not once per
				// fixed step as Unity's physics simulation does.
				Physics.StepTriggers();
				RunCallbacks("Update");
				RunInvokes();
				RunCoroutines(Phase.Update);
				RunCallbacks("LateUpdate");
				RunDestroys();
				RunOperations();
				s_EndOfFrameSerial++;
				RunCoroutines(Phase.EndOfFrame);
				Compact();
				if (Application.s_QuitRequested && !s_QuitNotified)
				{
					s_QuitNotified = true;
					foreach (MonoBehaviour mb in s_Behaviours.ToArray())
						if (!Object.IsNull(mb)) Call(mb, "OnApplicationQuit");
				}
			}
			finally
			{
				s_InStep = false;
			}
		}

		// Runs frames until the given simulated seconds have passed or Application.Quit was called.
		// With realtime the frames follow the wall clock (so that real requests can finish meanwhile).
		public static void Run(float seconds, bool realtime = false)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.0001);
			Stopwatch clock = Stopwatch.StartNew();
			double due = 0;
			for (int i = 1; i <= frames && !Application.s_QuitRequested; i++)
			{
				Step();
				if (realtime) WaitForWallClock(clock, ref due);
			}
		}

		// Runs frames until done() is true (checked before each frame) or maxSeconds have passed;
		// returns whether done() became true.
		public static bool RunUntil(Func<bool> done, float maxSeconds, bool realtime = false)
		{
			int frames = (int)Math.Ceiling(maxSeconds / FrameTime - 0.0001);
			Stopwatch clock = Stopwatch.StartNew();
			double due = 0;
			for (int i = 1; i <= frames; i++)
			{
				if (done()) return true;
				if (Application.s_QuitRequested) return done();
				Step();
				if (realtime) WaitForWallClock(clock, ref due);
			}
			return done();
		}

		// What the engine sends when the app goes to the background (true) and comes back (false):
		// OnApplicationPause(paused) on every active behaviour.
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (Object.IsNull(mb) || !mb.m_GameObject.activeInHierarchy) continue;
				foreach (MethodInfo m in FindMethods(mb.GetType(), "OnApplicationPause"))
					if (m.GetParameters().Length == 1) { Invoke(mb, m, new object[] { paused }); break; }
			}
		}

		// What SceneManager.LoadScene(name) runs after it has cleared the scene's objects.
		public static void RegisterScene(string name, Action build)
		{
			s_Scenes[name] = build;
		}

		// Destroys every object and clears invokes, coroutines, time and the quit flag.
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (Object.IsNull(go) || !ReferenceEquals(go.m_Transform.m_Parent, null)) continue;
				try { DestroyNow(go); }
				catch (Exception e) { Debug.LogException(e); }
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_Operations.Clear();
			s_InStep = false;
			s_QuitNotified = false;
			s_ActiveScene = "";
			Application.s_QuitRequested = false;
			Time.Reset();
			Input.Reset();
		}

		// Waits until the frame is due on the wall clock; a late frame is not made up by faster ones.
		static void WaitForWallClock(Stopwatch clock, ref double due)
		{
			float wall = FrameTime / (WWW.s_Pending > 0 ? 1f : TimeWarp);
			due += wall;
			Time.s_RealtimeAhead += FrameTime - wall;
			double ahead = due - clock.Elapsed.TotalSeconds;
			if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
			else due -= ahead;
		}

		// Objects ------------------------------------------------------------------------------

		internal static void Register(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			s_Behaviours.Add(mb);
		}

		internal static List<GameObject> AllGameObjects()
		{
			List<GameObject> list = new List<GameObject>(s_GameObjects.Count);
			foreach (GameObject go in s_GameObjects)
				if (!Object.IsNull(go)) list.Add(go);
			return list;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in AllGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !Object.IsNull(c)) found.Add(c);
			}
			return found;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (Object.IsNull(go)) return null;
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.Name));
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && Object.IsNull(go.GetComponent(t))) AddComponent(go, t);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (!ReferenceEquals(mb, null))
			{
				s_Behaviours.Add(mb);
				if (go.activeInHierarchy) RefreshBehaviour(mb);
			}
			return c;
		}

		// Moves the behaviours of go and its children to their state after an active flag changed.
		internal static void RefreshActivation(GameObject go)
		{
			if (Object.IsNull(go)) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) RefreshBehaviour(mb);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				RefreshActivation(child.m_GameObject);
		}

		// Awake once its object is active; OnEnable/OnDisable as it gets or loses active-and-enabled.
		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (Object.IsNull(mb) || mb.m_Destroying) return;
			GameObject go = mb.m_GameObject;
			if (!mb.m_Awoken && go.activeInHierarchy)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
				if (Object.IsNull(mb) || mb.m_Destroying) return;
			}
			bool active = go.activeInHierarchy;
			bool should = mb.m_Awoken && mb.m_Enabled && active;
			if (should && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, "OnEnable");
			}
			else if (!should && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Call(mb, "OnDisable");
			}
			if (!go.activeInHierarchy)
				StopCoroutines(mb, c => true);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			s_Destroys.Add(new PendingDestroy { obj = obj, time = Time.s_Time + t });
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_Destroying) return;
			GameObject go = obj as GameObject;
			if (!ReferenceEquals(go, null))
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
				return;
			}
			Component c = obj as Component;
			if (!ReferenceEquals(c, null))
			{
				c.m_Destroying = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (!ReferenceEquals(mb, null)) CallOnDestroy(mb);
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
				return;
			}
			obj.m_Destroying = true;
			obj.m_Destroyed = true;
		}

		static void CallOnDestroy(MonoBehaviour mb)
		{
			if (mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Call(mb, "OnDisable");
			}
			if (mb.m_Awoken) Call(mb, "OnDestroy");
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				go.m_Destroying = true;
				foreach (Component c in go.m_Components) c.m_Destroying = true;
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (!ReferenceEquals(mb, null)) CallOnDestroy(mb);
				}
			}
			Transform parent = root.m_Transform.m_Parent;
			if (!ReferenceEquals(parent, null)) parent.m_Children.Remove(root.m_Transform);
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
		}

		static void CollectHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.m_Transform.m_Children)
				CollectHierarchy(child.m_GameObject, all);
		}

		// Scenes -------------------------------------------------------------------------------

		internal static bool HasScene(string name)
		{
			return name != null && s_Scenes.ContainsKey(name);
		}

		// Clears the scene's objects (single mode; those kept by DontDestroyOnLoad stay) and builds the named one.
		internal static void LoadSceneNow(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in AllGameObjects())
				{
					if (!ReferenceEquals(go.m_Transform.m_Parent, null) || go.m_DontDestroyOnLoad) continue;
					try { DestroyNow(go); }
					catch (Exception e) { Debug.LogException(e); }
				}
				s_ActiveScene = name;
			}
			try { s_Scenes[name](); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// Loads the scene at the end of the current frame (or now, between frames).
		internal static void LoadScene(string name, bool additive)
		{
			// Unity's LoadScene finishes in the next frame. Here, a call made during a frame
			// finishes at that frame's end, before end-of-frame coroutines resume, and a call made
			// between frames finishes at once.
			if (s_InStep) AddOperation(new AsyncOperation(), 0, () => LoadSceneNow(name, additive));
			else LoadSceneNow(name, additive);
		}

		// An operation that finishes (running onDone first) at the end of the frame afterFrames from now.
		internal static void AddOperation(AsyncOperation operation, int afterFrames, Action onDone)
		{
			s_Operations.Add(new PendingOperation { operation = operation, frame = Time.frameCount + afterFrames, onDone = onDone });
		}

		static void RunOperations()
		{
			foreach (PendingOperation p in s_Operations.ToArray())
			{
				if (p.frame > Time.frameCount) continue;
				s_Operations.Remove(p);
				if (p.onDone != null)
				{
					try { p.onDone(); }
					catch (Exception e) { Debug.LogException(e); }
				}
				try { p.operation.Finish(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		// Callbacks by name ------------------------------------------------------------------

		static MethodInfo[] FindMethods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_Methods[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found)) return found;
			// The most derived declaration wins, private ones included.
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
					bool hidden = false;
					foreach (MethodInfo seen in list)
						if (seen.GetParameters().Length == m.GetParameters().Length) hidden = true;
					if (!hidden) list.Add(m);
				}
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		static MethodInfo PickMethod(MethodInfo[] methods, object value, out object[] args)
		{
			args = null;
			MethodInfo none = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					none = m;
					continue;
				}
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
				{
					args = new[] { value };
					return m;
				}
			}
			if (none != null) return none;
			// With no fitting match, the first one-parameter method is called with its type's
			// default (0, false or null). So SendMessage("F") reaches F(int) with 0 here, where
			// Unity logs that F requires a parameter and does not call it.
			foreach (MethodInfo m in methods)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
				return m;
			}
			return null;
		}

		// Calls a lifecycle method (no arguments); an exception is logged and the frame goes on.
		static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo[] methods = FindMethods(mb.GetType(), name);
			foreach (MethodInfo m in methods)
			{
				if (m.GetParameters().Length != 0) continue;
				object result = Invoke(mb, m, null);
				// Any lifecycle method called here that returns an IEnumerator is run as a
				// coroutine, Update, LateUpdate and FixedUpdate included. Unity refuses those
				// three with a script error instead.
				IEnumerator routine = result as IEnumerator;
				if (routine != null && !Object.IsNull(mb) && mb.m_GameObject.activeInHierarchy)
					StartCoroutine(mb, routine, null);
				return;
			}
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, mb);
			}
			catch (Exception e)
			{
				Debug.LogException(e, mb);
			}
			return null;
		}

		// Calls methodName with 0 or 1 argument on the behaviour; returns what it returned.
		internal static object CallByName(MonoBehaviour mb, string methodName, object value, bool logMissing)
		{
			object[] args;
			MethodInfo m = PickMethod(FindMethods(mb.GetType(), methodName), value, out args);
			if (m == null) return null;
			return Invoke(mb, m, args);
		}

		// Calls methodName on every behaviour of an active object; returns whether any had it.
		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (Object.IsNull(mb)) continue;
				object[] args;
				MethodInfo m = PickMethod(FindMethods(mb.GetType(), methodName), value, out args);
				if (m == null) continue;
				received = true;
				Invoke(mb, m, args);
			}
			return received;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (Object.IsNull(mb) || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
				mb.m_Started = true;
				Call(mb, "Start");
			}
		}

		static void RunCallbacks(string name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (Object.IsNull(mb) || !mb.m_Started || !mb.isActiveAndEnabled) continue;
				if (FindMethods(mb.GetType(), name).Length == 0) continue;
				Call(mb, name);
			}
		}

		static void RunFixedUpdates()
		{
			if (Time.fixedDeltaTime <= 0f) return;
			int steps = 0;
			float frameDelta = Time.s_DeltaTime;
			while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1E-9)
			{
				// Past 20 fixed steps in one frame, the fixed clock jumps to the frame's time and
				// the remaining steps are dropped. Unity bounds this catch-up through
				// Time.maximumDeltaTime rather than a step count.
				if (++steps > 20)
				{
					Time.s_FixedTime = Time.s_Time;
					break;
				}
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_DeltaTime = Time.fixedDeltaTime;
				RunCallbacks("FixedUpdate");
				s_FixedSerial++;
				RunCoroutines(Phase.FixedUpdate);
			}
			Time.s_DeltaTime = frameDelta;
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy p in s_Destroys.ToArray())
			{
				if (p.time > Time.s_Time + Epsilon) continue;
				s_Destroys.Remove(p);
				try { DestroyNow(p.obj); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Compact()
		{
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(i => i.cancelled);
		}

		// Invokes --------------------------------------------------------------------------------

		internal static void AddInvoke(MonoBehaviour mb, string methodName, float time)
		{
			s_Invokes.Add(new InvokeEntry { owner = mb, methodName = methodName, time = Time.s_Time + time });
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in s_Invokes.ToArray())
			{
				if (i.cancelled || i.time > Time.s_Time + Epsilon) continue;
				if (Object.IsNull(i.owner))
				{
					i.cancelled = true;
					continue;
				}
				i.cancelled = true;
				object[] args;
				MethodInfo m = PickMethod(FindMethods(i.owner.GetType(), i.methodName), null, out args);
				if (m == null || args != null)
				{
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.methodName + " couldn't be called.");
					continue;
				}
				Invoke(i.owner, m, null);
			}
		}

		// Coroutines -----------------------------------------------------------------------------

		enum Phase { Update, FixedUpdate, EndOfFrame }

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (Object.IsNull(mb) || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = mb, m_Root = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines)
				if (!co.m_Done && ReferenceEquals(co.m_Owner, mb) && match(co)) co.m_Done = true;
		}

		// Runs the coroutine until its next yield; a yielded IEnumerator runs inside it until it ends.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0)
				{
					co.m_Done = true;
					return;
				}
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, co.m_Owner);
					co.m_Done = true;
					ResumeWaiters(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
					{
						co.m_Done = true;
						ResumeWaiters(co);
						return;
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null && !(current is CustomYieldInstruction))
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Wait = current;
				co.m_WaitFrame = Time.frameCount;
				WaitForSeconds wfs = current as WaitForSeconds;
				if (wfs != null) co.m_WaitUntil = Time.s_Time + wfs.m_Seconds;
				if (current is WaitForEndOfFrame) co.m_WaitSerial = s_EndOfFrameSerial;
				if (current is WaitForFixedUpdate) co.m_WaitSerial = s_FixedSerial;
				return;
			}
		}

		// Coroutines that yielded the one that just ended go on at once, as in the engine.
		static void ResumeWaiters(Coroutine finished)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || !ReferenceEquals(co.m_Wait, finished)) continue;
				if (Object.IsNull(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy) continue;
				co.m_Wait = null;
				Advance(co);
			}
		}

		static bool IsReady(Coroutine co, Phase phase)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame && co.m_WaitSerial < s_EndOfFrameSerial;
			if (w is WaitForFixedUpdate) return phase == Phase.FixedUpdate && co.m_WaitSerial < s_FixedSerial;
			if (phase != Phase.Update || co.m_WaitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.s_Time + Epsilon >= co.m_WaitUntil;
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			CustomYieldInstruction custom = w as CustomYieldInstruction;
			if (custom != null) return !custom.keepWaiting;
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			return true;
		}

		static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				MonoBehaviour owner = co.m_Owner;
				if (Object.IsNull(owner) || !owner.m_GameObject.activeInHierarchy)
				{
					co.m_Done = true;
					continue;
				}
				bool ready;
				try
				{
					ready = IsReady(co, phase);
				}
				catch (Exception e)
				{
					Debug.LogException(e, owner);
					co.m_Done = true;
					continue;
				}
				if (ready) Advance(co);
			}
		}
	}
}
