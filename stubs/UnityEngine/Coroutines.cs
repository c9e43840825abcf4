// Stand-in for the game engine (UnityEngine): what a coroutine can yield, and the Coroutine handle itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		// what it waits for now (the object it yielded) and when it yielded it
		internal object m_Wait;
		internal int m_WaitFrame;
		internal int m_WaitSerial;
		internal double m_WaitUntil;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// A yield that waits while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// An operation that finishes over the next frames; a coroutine that yields it waits until isDone.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		public int priority { get; set; }

		public event Action<AsyncOperation> completed;

		internal void Finish()
		{
			if (m_IsDone) return;
			m_IsDone = true;
			m_Progress = 1f;
			if (completed != null) completed(this);
		}
	}
}
