using System;
using System.Reflection;
using UnityEngine;

namespace Tests
{
	/// <summary>
	/// Base of every test that runs the program's objects: each test starts and ends on an empty
	/// scene with the engine clock at zero, and without the loaders of an earlier boot.
	/// </summary>
	public abstract class EngineTest : IDisposable
	{
		/// <summary>
		/// Realtime runs go up to ten times faster than the wall clock while no request is in flight,
		/// so that the program's own waits (fades, logos, dialogs) do not take their full time.
		/// </summary>
		static EngineTest()
		{
			EngineLoop.TimeWarp = 10f;
		}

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
			// A player without the development flag, its log shown (the title's debug switch hides it).
			UnityEngine.Debug.isDebugBuild = false;
			Debug.isLogView = true;
			ABundleHundler.caching_root_remove();
			AssetBundleDLFromXML.Reset();
			LoaderAttatch.Reset();
			UIEventTrigger.lastExecute.Clear();
			// The message tables of the last run's locations (ClearLocation removes them one by one).
			Singleton<Messages>.ClearInstance();
			// The location changes of the last run (a new one to the same state closes the old one).
			((System.Collections.IList)typeof(LocationEntityBase<BackGroundFrame>).GetField("Changelocation_Enumerator_Collection",
				BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			// A lobby move that the last test left under way (its coroutine is gone with the scene).
			typeof(APEvent_Lobby_ChildBase).GetField("mStateNext", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			APEvent_Lobby_ChildBase.nextWait = false;
			// What the last battle left for the lobby's next visit.
			BackGroundFrame.GoToContainerRoom = BackGroundFrame.IsGetNewContainer = false;
			BackGroundFrame.IndexGetNewContainerPlace = -1;
			BackGroundFrame.IsTutorialBattle = BackGroundFrame.GoToTrainingMenu = BackGroundFrame.ComeFromVsOrCoop = false;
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
