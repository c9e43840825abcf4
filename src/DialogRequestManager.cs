using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queue of dialog requests: the dialogs are shown one at a time, in the order they were asked
/// for. The request in front runs its coroutine, which shows the dialog and waits while it is
/// open. A request is closed by removing it, which the actions of its dialog's buttons do; the next
/// one is shown only once the closing dialog has played out, after the close callback has run.
/// </summary>
public class DialogRequestManager : MonoBehaviour
{
	public class Request
	{
		public enum RequestType
		{
			message,		// ボタンで閉じるダイアログ
			waiting,		// ボタンなし、コードから閉じる
			Connecting,		// 通信中
			largemessage,	// 長文ダイアログ
		}

		public int hash;
		public string title;
		public Func<IEnumerator> action;
		public RequestType type;
		public bool closed;

		public Request(int hash, string title, Func<IEnumerator> action, RequestType type)
		{
			this.hash = hash;
			this.title = title;
			this.action = action;
			this.type = type;
		}
	}

	static DialogRequestManager instance = null;

	/// <summary>
	/// The dialog that registered last (normal or large).
	/// </summary>
	public BRINENEX_Animator_Controll dialog;

	List<Request> requests = new List<Request>();
	Request current = null;
	Action callback = null;
	bool running = false;

	public static DialogRequestManager getInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("DialogRequestManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<DialogRequestManager>();
		}
		return instance;
	}

	/// <summary>
	/// The hash of the request being shown, or 0 when none is.
	/// </summary>
	public int currentHashCode
	{
		get { return current != null ? current.hash : 0; }
	}

	public static void Add(Request request)
	{
		var manager = getInstance();
		// A dialog without buttons (waiting) is shown only until the next one is asked for.
		if (manager.current != null && manager.current.type == Request.RequestType.waiting)
		{
			manager.current.closed = true;
		}
		manager.requests.Add(request);
		// Marked before the start: the first request's dialog may ask for another (its sound's load
		// can fail) while StartCoroutine is still running it, and that one only joins the queue.
		if (!manager.running)
		{
			manager.running = true;
			manager.StartCoroutine(manager.Run());
		}
	}

	/// <summary>
	/// Withdraws the request with hash. match tells whether it was the one being shown; that one is
	/// closed, with the callback SetCallback gives right after.
	/// </summary>
	public static void Remove(int hash, ref bool match)
	{
		var manager = getInstance();
		match = false;
		if (manager.current != null && !manager.current.closed && manager.current.hash == hash)
		{
			manager.current.closed = true;
			match = true;
			return;
		}
		manager.requests.RemoveAll(c => c.hash == hash);
	}

	/// <summary>
	/// The callback to run once the dialog being closed has gone.
	/// </summary>
	public static void SetCallback(Action callback)
	{
		getInstance().callback = callback;
	}

	/// <summary>
	/// A button of the dialog shown was pressed, after its action ran. The request is left as it is:
	/// the action closes it itself (setActive(false)), at once or once its work is done, as the
	/// friend list's rows do after their call, and a dialog asked for meanwhile waits behind it.
	/// </summary>
	public static void Selected()
	{
	}

	public static bool Containts(int hash)
	{
		var manager = getInstance();
		return (manager.current != null && !manager.current.closed && manager.current.hash == hash)
			|| manager.requests.Exists(c => c.hash == hash);
	}

	/// <summary>
	/// The number of requests still to show, the one being shown included.
	/// </summary>
	public static int Count()
	{
		var manager = getInstance();
		return manager.requests.Count + (manager.current != null ? 1 : 0);
	}

	/// <summary>
	/// Drops every request waiting and the callback. A dialog that is shown stays the current
	/// request, open again, so that setActive(false) right after closes it.
	/// </summary>
	public static void Clear()
	{
		if (instance == null)
		{
			return;
		}
		instance.requests.Clear();
		instance.callback = null;
		if (instance.current != null && IsShowing(instance.current.type))
		{
			instance.current.closed = false;
			return;
		}
		instance.StopAllCoroutines();
		instance.running = false;
		instance.current = null;
	}

	IEnumerator Run()
	{
		while (requests.Count > 0)
		{
			current = requests[0];
			requests.RemoveAt(0);

			// The request's coroutine shows the dialog and ends when the dialog closes.
			IEnumerator show = current.action();
			while (!current.closed && show.MoveNext())
			{
				yield return show.Current;
			}

			if (current.closed)
			{
				bool done = false;
				Action cb = callback;
				callback = null;
				Action finish = () => {
					if (cb != null)
					{
						cb();
					}
					done = true;
				};

				if (!IsShowing(current.type))
				{
					// The dialog never came up, so there is nothing to play out.
					finish();
				}
				else if (current.type == Request.RequestType.largemessage)
				{
					LargeDialogController.Close(finish);
				}
				else
				{
					DialogController.Close(finish);
				}

				while (!done)
				{
					yield return null;
				}
			}
			current = null;
		}
		running = false;
	}

	static bool IsShowing(Request.RequestType type)
	{
		if (type == Request.RequestType.largemessage)
		{
			return LargeDialogController.instance != null && LargeDialogController.instance.requestFlag;
		}
		return DialogController.instance != null && DialogController.instance.requestFlag;
	}
}
