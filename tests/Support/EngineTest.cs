using System;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Base of every test that runs the program's objects: each test starts and ends on an empty
	/// scene with the engine clock at zero, and without the loaders of an earlier boot.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			ResetEngine();
		}

		/// <summary>
		/// An empty scene, and what OnBoot.Reboot clears before it loads the scene again, so that
		/// each boot starts without the last one's loaders; also the click frames of earlier tests
		/// (the clock starts again at frame 0).
		/// </summary>
		public static void ResetEngine()
		{
			EngineLoop.Reset();
			ABundleHundler.caching_root_remove();
			AssetBundleDLFromXML.Reset();
			LoaderAttatch.Reset();
			UIEventTrigger.lastExecute.Clear();
			// The message tables of the last run's locations (ClearLocation removes them one by one).
			Singleton<Messages>.ClearInstance();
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
