// Stand-in for the game engine (UnityEngine): the engine's log, written to the console of the running program.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();

		// false in a player built without the development flag; the host's --development sets it
		public static bool isDebugBuild { get; set; }

		static void Write(string kind, object message, Object context, bool error)
		{
			string text = message == null ? "Null" : message.ToString();
			if (kind != null) text = kind + ": " + text;
			lock (s_Lock)
			{
				if (error) Console.Error.WriteLine(text);
				else Console.Out.WriteLine(text);
			}
		}

		public static void Log(object message) { Write(null, message, null, false); }
		public static void Log(object message, Object context) { Write(null, message, context, false); }
		public static void LogWarning(object message) { Write("Warning", message, null, false); }
		public static void LogWarning(object message, Object context) { Write("Warning", message, context, false); }
		public static void LogError(object message) { Write("Error", message, null, true); }
		public static void LogError(object message, Object context) { Write("Error", message, context, true); }
		public static void LogException(Exception exception) { Write("Exception", exception, null, true); }
		public static void LogException(Exception exception, Object context) { Write("Exception", exception, context, true); }

		// Pauses the editor; a player has none, so it does nothing.
		public static void Break() { }
	}
}
