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

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	// No Java VM here: the device answers as a phone on Wi-Fi without a SIM card. A call or field
	// that gives a Java object gives one (named by the call), the device's identifiers below come
	// back as strings, looking up a package that is not installed or running a command it lacks
	// ("su") fails, and anything else gives the default value. android.os.StatFs answers for the
	// disk that holds its path (in blocks of 4096 bytes).
	public class AndroidJavaObject : IDisposable
	{
		static readonly System.Collections.Generic.Dictionary<string, string> s_Device = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "getMacAddress", "a4:5e:60:c1:2f:07" },
			{ "getString", "5f2c9e81b04d7a63" },	// Settings.Secure android_id
			{ "SERIAL", "R58M41QWXYZ" },
		};

		readonly string m_ClassName;
		readonly object[] m_Args;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; m_Args = args; }

		static ReturnType Answer<ReturnType>(string name)
		{
			if (name == "getApplicationInfo" || name == "exec") throw new AndroidJavaException(name);
			if (typeof(ReturnType) == typeof(AndroidJavaObject)) return (ReturnType)(object)new AndroidJavaObject(name);
			string value;
			return typeof(ReturnType) == typeof(string) && s_Device.TryGetValue(name, out value) ? (ReturnType)(object)value : default(ReturnType);
		}

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			if (m_ClassName == "android.os.StatFs" && methodName == "getBlockSize") return (ReturnType)(object)4096;
			if (m_ClassName == "android.os.StatFs" && methodName == "getAvailableBlocks")
				return (ReturnType)(object)(int)Math.Min(new System.IO.DriveInfo((string)m_Args[0]).AvailableFreeSpace / 4096, int.MaxValue);
			return Answer<ReturnType>(methodName);
		}
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
