// Stand-in for the game engine (UnityEngine): its exceptions and the platform bridges that report nothing here.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public sealed class ExitGUIException : Exception
	{
	}

	public static class Handheld
	{
		// No movie player: the path is logged.
		public static bool PlayFullScreenMovie(string path)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return false;
		}
	}

	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	public delegate void AndroidJavaRunnable();

	// No Java VM here: calls do nothing and return the default value, except that android.os.StatFs
	// answers for the disk that holds its path (in blocks of 4096 bytes).
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_ClassName;
		readonly object[] m_Args;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; m_Args = args; }

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			if (m_ClassName == "android.os.StatFs" && methodName == "getBlockSize") return (ReturnType)(object)4096;
			if (m_ClassName == "android.os.StatFs" && methodName == "getAvailableBlocks")
				return (ReturnType)(object)(int)Math.Min(new System.IO.DriveInfo((string)m_Args[0]).AvailableFreeSpace / 4096, int.MaxValue);
			return default(ReturnType);
		}
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
