// Stand-in for the SmartBeat crash-report SDK's native entry points (the project's own side is in
// src/SmartBeat/): nothing is reported from here.

namespace SmartBeat
{
	public class SmartBeat
	{
		public static string AppKey { get; private set; }
		public static bool Enabled { get; private set; }
		public static bool Paused { get; private set; }

		public static void init(string appKey, bool enabled)
		{
			AppKey = appKey;
			Enabled = enabled;
		}

		public static void onPause(bool pause)
		{
			Paused = pause;
		}
	}
}
