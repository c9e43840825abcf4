/*
 * Holds named Quebox queues in a singleton and runs them each time Invoke is called. New boxes go
 * into quebox_union under its lock and are merged into quebox only at the end of a pass, so boxes
 * created meanwhile never change the dictionary being walked. A pass runs every non-empty box,
 * then marks boxes that are still empty in remove_names. It removes the marked names and then
 * merges the pending boxes. Four fixed names (Time, isLoading, isWaiting, isMasking) are reached
 * through static properties.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

public class QueboxCollection : Singleton<QueboxCollection> {

	private Dictionary<string, bool> remove_names = new Dictionary<string, bool>();
	private Dictionary<string, Quebox> quebox = new Dictionary<string, Quebox>();
	private Dictionary<string, Quebox> quebox_union = new Dictionary<string, Quebox>();	// 同時アクセス処理用.したら再結合する.

	public QueboxCollection() {
		quebox.Clear();
	}

	/// <summary>
	/// Looks in live boxes, then pending ones, so reusing a name returns the existing box and
	/// ignores the new predicate e. A box marked for removal is still returned until the pass that
	/// removes it.
	/// </summary>
	private Quebox Add(string name, Func<QueEntityStocker, bool> e) {
		lock(quebox_union) {
			Quebox box;
			if(quebox.ContainsKey(name)) {
				box = quebox[name];
			}else if(quebox_union.ContainsKey(name)) {
				box = quebox_union[name];
			}else{
				box = new Quebox(e);
				if(box != null) {
					box.setName(name);
					quebox_union.Add(name, box);
				}
			}
			return box;
		}
	}
	private Quebox Add(string name) {
		return Add(name, null);
	}
	private bool Remove(string name) {
		if(quebox.ContainsKey(name)) {
			quebox.Remove(name);
		}
		return true;
	}

	public static int createQueboxAndAddQue(string name, Func<bool> isFinish, Action e) {
		return createQuebox(name,
			(QueEntityStocker q) =>{
				return isFinish(); 
			}
		).Add(new QueEntity_Default(e));
	}

	public static Quebox createQuebox(string name, Func<QueEntityStocker, bool> e) {
		return QueboxCollection.GetInstance().Add(name, e);
	}

	public static void clearQuebox(string name) {
		// Only marks the name; the box is dropped later, inside _Invoke.
		QueboxCollection.GetInstance().remove_names[name] = true;
	}

	public static void createAndAddQue(Action e, float time) {
		Que.Add(new QueEntity_Default(e), time, true);
	}

	public static void createAndAddQue(object owner, Action e, Func<QueEntityStocker, bool> isFinish) {
		// The owner's hash code is the box name, so repeated calls for the same owner share one
		// box.
		QueboxCollection.createQuebox(owner.GetHashCode().ToString(), isFinish)
		.Add(new QueEntity_Default(e));
	}

	public static void Invoke () {
		QueboxCollection.GetInstance()._Invoke();
	}
	private void _Invoke () {
		lock(quebox) {
			try {
				for(int i=0; i<quebox.Count; i++) {
					var pair = quebox.ElementAt(i);
					if(pair.Value.Any()) {
						pair.Value.InvokeAll();
					}
				}
				// Boxes left empty after running are marked in the same pass, and the removal step
				// below drops them before this pass ends.
				for(int i=0; i<quebox.Count; i++) {
					var pair = quebox.ElementAt(i);
					if(!pair.Value.Any()) {
						clearQuebox(pair.Key);
					}
				}
			}catch(Exception e) {
				// A failing box is logged, and the removal and merge steps below still run.
				Debug.LogError("Exception! *****************\n count: {0}\n message: {1}", quebox.Count(), e);
			}
			lock(remove_names) {
				if(remove_names.Any()) {
					// Remove always returns true, so All visits and removes every marked name.
					remove_names.All(c => Remove(c.Key));
					remove_names.Clear();
				}
			}
			lock(quebox_union) {
				if(quebox_union.Any()) {
					foreach(var pair in quebox_union) {
						quebox.Add(pair.Key, pair.Value);
					}
					quebox_union.Clear();
				}
			}
		}
	}

	public static Quebox Que {
		get {
			string key = "Time";
			Quebox v;
			if(Singleton<QueboxCollection>.GetInstance().quebox.ContainsKey(key)) {
				v = Singleton<QueboxCollection>.GetInstance().quebox[key];
			}else{
				// A new "Time" box has no predicate and waits in the pending set until the next
				// pass; repeated gets find it there.
				v = Singleton<QueboxCollection>.GetInstance().Add(key);
			}
			return v;
		}
	}
	public static Quebox Que_isLoading {
		get {
			string key = "isLoading";
			Quebox v;
			if(Singleton<QueboxCollection>.GetInstance().quebox.ContainsKey(key)) {
				v = Singleton<QueboxCollection>.GetInstance().quebox[key];
			}else{
				v = Singleton<QueboxCollection>.GetInstance().Add(key);
			}
			return v;
		}
	}
	public static Quebox Que_isWaiting {
		get {
			string key = "isWaiting";
			Quebox v;
			if(Singleton<QueboxCollection>.GetInstance().quebox.ContainsKey(key)) {
				v = Singleton<QueboxCollection>.GetInstance().quebox[key];
			}else{
				v = Singleton<QueboxCollection>.GetInstance().Add(key);
			}
			return v;
		}
	}
	public static Quebox Que_isMasking {
		get {
			string key = "isMasking";
			Quebox v;
			if(Singleton<QueboxCollection>.GetInstance().quebox.ContainsKey(key)) {
				v = Singleton<QueboxCollection>.GetInstance().quebox[key];
			}else{
				v = Singleton<QueboxCollection>.GetInstance().Add(key);
			}
			return v;
		}
	}
}
