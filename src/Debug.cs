using System;
using UnityEngine;

/// <summary>
/// The program's log: takes a format string with its arguments and hands the text on to the
/// engine's log. Files without a namespace reach this class as Debug, ahead of UnityEngine.Debug.
/// </summary>
public static class Debug
{
	/// <summary>
	/// When false, Log and LogWarning print nothing (toggled from the boot frame's debug menu);
	/// errors always print.
	/// </summary>
	public static bool isLogView = true;

	public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }

	static string Format(string format, object[] args)
	{
		// Without arguments the text goes out as it is, so braces in it are not read as a format.
		return (args == null || args.Length == 0) ? format : string.Format(format, args);
	}

	public static void Log(object message)
	{
		if (isLogView) UnityEngine.Debug.Log(message);
	}

	public static void Log(string format, params object[] args)
	{
		if (isLogView) UnityEngine.Debug.Log(Format(format, args));
	}

	public static void LogFormat(string format, params object[] args)
	{
		if (isLogView) UnityEngine.Debug.Log(Format(format, args));
	}

	public static void LogWarning(string format, params object[] args)
	{
		if (isLogView) UnityEngine.Debug.LogWarning(Format(format, args));
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	public static void LogError(string format, params object[] args)
	{
		UnityEngine.Debug.LogError(Format(format, args));
	}

	public static void LogException(Exception exception)
	{
		UnityEngine.Debug.LogException(exception);
	}

	public static void Break()
	{
		UnityEngine.Debug.Break();
	}
}

namespace ElbeDor.Wrapper.Debug
{
	/// <summary>
	/// The log under the name that the boot frame's debug menu uses; its switch is the program's log's.
	/// </summary>
	public static class Debug
	{
		public static bool isLogView { get { return global::Debug.isLogView; } set { global::Debug.isLogView = value; } }
	}
}

namespace GameCore.DebugUtility
{
	/// <summary>
	/// The log under the name that the gacha top uses; it hands on to the program's log.
	/// </summary>
	public static class Debug
	{
		public static void Log(string format, params object[] args)
		{
			global::Debug.Log(format, args);
		}

		public static void LogWarning(string format, params object[] args)
		{
			global::Debug.LogWarning(format, args);
		}
	}
}
