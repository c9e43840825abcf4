// Stand-in for the game engine (UnityEngine): Resources, TextAsset, AssetBundle and Caching.
// Resources.Load reads text and bytes files from a "Resources" folder beside the running program; the engine's
// other assets (prefabs, textures ...) are not there, so loading them gives null, except a prefab that a test has put
// in Resources.Prefabs. An asset bundle here is a zip archive whose entries are its text assets, or its audio clips
// for .wav, .ogg and .mp3 entries (named by file name without extension); other bytes are no bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this(new byte[0]) { }

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// The prefabs a test has put in place, by path (the engine's own prefabs are not here).
		public static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();

		// A prefab put in Prefabs, or a text or bytes file found with one of the engine's text extensions, as a
		// TextAsset; otherwise null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object prefab;
			if (path != null && Prefabs.TryGetValue(path, out prefab) && !Object.IsNull(prefab) && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
			if (string.IsNullOrEmpty(path) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string basePath = Path.Combine(Folder, path.Replace('\\', '/'));
			foreach (string ext in s_TextExtensions)
			{
				string file = basePath + ext;
				if (File.Exists(file))
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Finish();
			return op;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundle : Object
	{
		readonly List<Object> m_Assets = new List<Object>();

		// Entries with these extensions are the bundle's audio clips.
		static readonly string[] s_AudioExtensions = { ".wav", ".ogg", ".mp3" };

		AssetBundle() { }

		// The zip entries become text assets, or audio clips by their extension; an empty archive is an empty
		// bundle; anything that is not a zip archive is no bundle (null).
		internal static AssetBundle FromBytes(byte[] binary)
		{
			if (binary == null || binary.Length < 4 || binary[0] != 'P' || binary[1] != 'K' || !(binary[2] == 3 && binary[3] == 4 || binary[2] == 5 && binary[3] == 6))
				return null;
			try
			{
				AssetBundle bundle = new AssetBundle();
				using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/")) continue;
						MemoryStream data = new MemoryStream();
						using (Stream s = entry.Open()) s.CopyTo(data);
						string assetName = Path.GetFileNameWithoutExtension(entry.Name);
						if (Array.IndexOf(s_AudioExtensions, Path.GetExtension(entry.Name).ToLowerInvariant()) >= 0)
							bundle.m_Assets.Add(new AudioClip { name = assetName });
						else
							bundle.m_Assets.Add(new TextAsset(data.ToArray()) { name = assetName });
					}
				}
				return bundle;
			}
			catch (InvalidDataException)
			{
				return null;
			}
		}

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			AssetBundle bundle = FromBytes(File.ReadAllBytes(path));
			if (bundle != null) bundle.name = Path.GetFileNameWithoutExtension(path);
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			EngineLoop.AddOperation(request, 1, () => request.assetBundle = FromBytes(binary));
			return request;
		}

		public Object mainAsset { get { return m_Assets.Count > 0 ? m_Assets[0] : null; } }

		public bool Contains(string name) { return Find(name, typeof(Object)) != null; }

		Object Find(string name, Type type)
		{
			if (IsNull(this) || name == null) return null;
			string key = Path.GetFileNameWithoutExtension(name);
			foreach (Object a in m_Assets)
				if (type.IsInstanceOfType(a) && string.Equals(a.name, key, StringComparison.OrdinalIgnoreCase)) return a;
			return null;
		}

		public Object LoadAsset(string name) { return Find(name, typeof(Object)); }
		public Object LoadAsset(string name, Type type) { return Find(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return Find(name, typeof(T)) as T; }

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest();
			EngineLoop.AddOperation(request, 1, () =>
			{
				request.asset = Find(name, type);
			});
			return request;
		}

		public Object[] LoadAllAssets()
		{
			return IsNull(this) ? new Object[0] : m_Assets.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object a in m_Assets) a.m_Destroyed = true;
			m_Destroyed = true;
		}
	}

	// The download cache of WWW.LoadFromCacheOrDownload, kept in memory.
	public static class Caching
	{
		static readonly Dictionary<string, byte[]> s_Cache = new Dictionary<string, byte[]>();

		// As in the engine, a cached bundle is known by its file name and version only; the
		// domain and path of the url (http:// or file://) are ignored.
		static string Key(string url, int version) { return version + "\n" + System.IO.Path.GetFileName(url); }

		public static bool ready { get { return true; } }

		public static long spaceOccupied
		{
			get
			{
				lock (s_Cache)
				{
					long total = 0;
					foreach (byte[] b in s_Cache.Values) total += b.Length;
					return total;
				}
			}
		}

		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }

		public static bool CleanCache()
		{
			lock (s_Cache) s_Cache.Clear();
			return true;
		}

		public static bool IsVersionCached(string url, int version)
		{
			lock (s_Cache) return s_Cache.ContainsKey(Key(url, version));
		}

		public static bool MarkAsUsed(string url, int version)
		{
			return IsVersionCached(url, version);
		}

		internal static byte[] Get(string url, int version)
		{
			byte[] data;
			lock (s_Cache) return s_Cache.TryGetValue(Key(url, version), out data) ? data : null;
		}

		internal static void Put(string url, int version, byte[] data)
		{
			lock (s_Cache) s_Cache[Key(url, version)] = data;
		}
	}
}
