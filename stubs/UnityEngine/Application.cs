// Stand-in for the game engine (UnityEngine): Application, Screen and SystemInfo of a player with no screen.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public static class Application
	{
		internal static bool s_QuitRequested;

		// Folders beside the running program, made when first asked for.
		static string Folder(string name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return Folder("PersistentData"); } }
		public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }
		public static string temporaryCachePath { get { return Folder("TemporaryCache"); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// the frame loop runs 30 frames a second
		public static int targetFrameRate { get; set; } = 30;

		// Asks the frame loop to stop (EngineLoop.Run returns).
		public static void Quit()
		{
			s_QuitRequested = true;
		}

		// No browser here: the URL is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class Screen
	{
		static int s_Width = 1280;
		static int s_Height = 720;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen, 0);
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		// The machine's product name where its firmware gives one, else its processor architecture.
		public static string deviceModel
		{
			get
			{
				const string product = "/sys/class/dmi/id/product_name";
				return File.Exists(product) ? File.ReadAllText(product).Trim() : System.Runtime.InteropServices.RuntimeInformation.OSArchitecture.ToString();
			}
		}
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1048576); } }
		public static int graphicsMemorySize { get { return 0; } }
		// A hash of the machine's id (that of systemd or D-Bus, else the machine's name), in hex.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.MachineName;
				foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
					if (File.Exists(file)) { id = File.ReadAllText(file).Trim(); break; }
				using (var sha1 = System.Security.Cryptography.SHA1.Create())
					return BitConverter.ToString(sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id))).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
