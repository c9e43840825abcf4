// Stand-in for the SmartBeat crash-report SDK's native entry points (the project's own side is in
// src/SmartBeat/): nothing is reported from here.

namespace SmartBeat
{
	public class SmartBeat
	{
		public static void init(string appKey, bool enabled) { }

		public static void onPause(bool pause) { }
	}
}
