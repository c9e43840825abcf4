// Stand-in for the game engine (UnityEngine): Time, advanced by EngineLoop one frame at a time.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static float s_TimeScale = 1f;

		// kept in double so that many small frames add up without drift
		internal static double s_Time;
		internal static double s_FixedTime;
		internal static double s_UnscaledTime;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static int s_FrameCount;
		// what the time warp of realtime runs has added to the wall clock
		internal static double s_RealtimeAhead;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return s_FrameCount; } }
		public static float realtimeSinceStartup { get { return (float)(s_Clock.Elapsed.TotalSeconds + s_RealtimeAhead); } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			s_Time = s_FixedTime = s_UnscaledTime = 0.0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
