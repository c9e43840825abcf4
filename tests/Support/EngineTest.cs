using System;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Base of every test that runs the program's objects: each test starts and ends on an empty
	/// scene with the engine clock at zero.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			EngineLoop.Reset();
		}

		public virtual void Dispose()
		{
			EngineLoop.Reset();
		}

		/// <summary>
		/// Runs frames until done() holds or the simulated seconds pass; real time is followed so
		/// that requests to a local server can finish.
		/// </summary>
		protected static bool RunUntil(Func<bool> done, float seconds = 10f)
		{
			return EngineLoop.RunUntil(done, seconds, true);
		}
	}
}
