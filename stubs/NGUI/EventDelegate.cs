// A small replacement for the NGUI UI library: EventDelegate, the callback lists that buttons, toggles,
// inputs, sliders, tweens and event triggers run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One entry of a callback list: either a plain callback, or a MonoBehaviour and the name of one of its
/// methods, which is found by reflection and called with the values of its parameters.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// One argument of a method called by name. Its value is passed when the delegate runs.
	/// </summary>
	public class Parameter
	{
		public object value;
		public Type expectedType = typeof(void);

		public Parameter() { }
		public Parameter(object val) { value = val; }
	}

	MonoBehaviour mTarget;
	string mMethodName;
	Parameter[] mParameters;
	Callback mCallback;
	MethodInfo mMethod;
	bool mCached;

	/// <summary>
	/// A one-shot delegate is removed from its list after it has run once.
	/// </summary>
	public bool oneShot = false;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { mTarget = value; mCallback = null; mCached = false; mParameters = null; }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { mMethodName = value; mCallback = null; mCached = false; mParameters = null; }
	}

	/// <summary>
	/// The arguments of the named method, one per parameter, made when first asked for.
	/// </summary>
	public Parameter[] parameters
	{
		get
		{
			Cache();
			return mParameters;
		}
	}

	public bool isValid
	{
		get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
	}

	void Cache()
	{
		if (mCached || mCallback != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		mCached = true;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		mMethod = null;
		for (Type type = mTarget.GetType(); type != null && mMethod == null; type = type.BaseType)
		{
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				if (m.Name == mMethodName) { mMethod = m; break; }
			}
		}
		if (mMethod == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return;
		}
		ParameterInfo[] info = mMethod.GetParameters();
		mParameters = new Parameter[info.Length];
		for (int i = 0; i < info.Length; i++)
			mParameters[i] = new Parameter { expectedType = info[i].ParameterType };
	}

	/// <summary>
	/// Runs the callback, or calls the named method with the parameters' values. False when there is
	/// nothing to run.
	/// </summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null) return false;
		Cache();
		if (mMethod == null) return false;
		object[] args = new object[mParameters.Length];
		for (int i = 0; i < args.Length; i++)
			args[i] = mParameters[i].value;
		mMethod.Invoke(mTarget, args);
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return false;
		if (obj is Callback)
			return mCallback != null && mCallback.Equals(obj);
		EventDelegate del = obj as EventDelegate;
		if (del == null) return false;
		if (mCallback != null || del.mCallback != null)
			return mCallback != null && mCallback.Equals(del.mCallback);
		return mTarget == del.mTarget && mMethodName == del.mMethodName;
	}

	public override int GetHashCode() { return 0; }

	// The list helpers -------------------------------------------------------------------------

	/// <summary>
	/// Runs every delegate of the list in order. One-shot delegates are dropped after running; a
	/// delegate that changes the list while it runs is taken into account.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot)
				{
					list.RemoveAt(i);
					continue;
				}
			}
			++i;
		}
	}

	/// <summary>
	/// Replaces the whole list with the one callback.
	/// </summary>
	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>
	/// Appends the callback unless the list already holds it; then the entry already there is returned.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		Add(list, ev, ev.oneShot);
	}

	/// <summary>
	/// Appends a copy of the delegate (sharing its parameters) unless an equal one is already there.
	/// </summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null) return;
		if (ev.mCallback != null || ev.mTarget == null || string.IsNullOrEmpty(ev.mMethodName))
		{
			Add(list, ev.mCallback, oneShot);
			return;
		}
		foreach (EventDelegate d in list)
			if (d != null && d.Equals(ev)) return;
		EventDelegate copy = new EventDelegate(ev.mTarget, ev.mMethodName);
		copy.oneShot = oneShot;
		ev.Cache();
		copy.mCached = ev.mCached;
		copy.mMethod = ev.mMethod;
		copy.mParameters = ev.mParameters;
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
