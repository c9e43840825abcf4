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

	// No Java VM here: the device answers as a phone on Wi-Fi without a SIM card, with this machine's
	// values. A call or field that gives a Java object gives one (named by the call); the Wi-Fi MAC is
	// that of the machine's first network interface that is up (none: no Wi-Fi), android_id and
	// android.os.Build.SERIAL are made from the machine's id (SystemInfo.deviceUniqueIdentifier).
	// A package is installed when the machine holds its data folder (/data/data/<package>, as Android
	// keeps it), a command runs when the machine has it on its PATH (it is not started here); others
	// throw. Anything else gives the default value. android.os.StatFs answers for the disk that
	// holds its path (in blocks of 4096 bytes).
	public class AndroidJavaObject : IDisposable
	{
		static string MacAddress()
		{
			foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up
					|| nic.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Loopback) continue;
				byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
				if (mac.Length == 6) return BitConverter.ToString(mac).Replace('-', ':').ToLowerInvariant();
			}
			return null;
		}

		static bool OnPath(string command)
		{
			foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(System.IO.Path.PathSeparator))
				if (dir.Length > 0 && System.IO.File.Exists(System.IO.Path.Combine(dir, command))) return true;
			return false;
		}

		static ReturnType Answer<ReturnType>(string name, object[] args)
		{
			// The package, command or setting asked for: the call's first text argument.
			string arg = Array.Find(args ?? new object[0], a => a is string) as string;
			if (name == "getApplicationInfo" && !System.IO.Directory.Exists("/data/data/" + arg))
				throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + arg);
			if (name == "exec" && (arg == null || !OnPath(arg.Split(' ')[0])))
				throw new AndroidJavaException("java.io.IOException: Cannot run program \"" + arg + "\"");
			if (typeof(ReturnType) == typeof(AndroidJavaObject)) return (ReturnType)(object)new AndroidJavaObject(name);
			if (typeof(ReturnType) != typeof(string)) return default(ReturnType);
			string id = SystemInfo.deviceUniqueIdentifier;
			switch (name)
			{
				case "getMacAddress": return (ReturnType)(object)MacAddress();
				case "getString": return (ReturnType)(object)(arg == "android_id" ? id.Substring(0, 16) : null);	// Settings.Secure
				case "SERIAL": return (ReturnType)(object)id.Substring(16, 12).ToUpperInvariant();
			}
			return default(ReturnType);
		}

		readonly string m_ClassName;
		readonly object[] m_Args;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; m_Args = args; }

		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			if (m_ClassName == "android.os.StatFs" && methodName == "getBlockSize") return (ReturnType)(object)4096;
			if (m_ClassName == "android.os.StatFs" && methodName == "getAvailableBlocks")
				return (ReturnType)(object)(int)Math.Min(new System.IO.DriveInfo((string)m_Args[0]).AvailableFreeSpace / 4096, int.MaxValue);
			return Answer<ReturnType>(methodName, args);
		}
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Answer<ReturnType>(methodName, args); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(fieldName, null); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
