// Stand-in for the game engine (UnityEngine): WWW, real HTTP requests (and file:// reads) on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		// name=value pairs joined by '&', url-encoded
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		// requests still in flight (EngineLoop keeps realtime runs at 1x while there are any)
		internal static int s_Pending;

		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		AssetBundle m_AssetBundle;
		bool m_AssetBundleRead;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, int? cacheVersion)
		{
			this.url = url;
			m_CacheVersion = cacheVersion;
			Interlocked.Increment(ref s_Pending);
			Task.Run(() => Fetch(url, postData, headers));
		}

		WWW(string url, byte[] cached, bool fromCache)
		{
			this.url = url;
			m_Bytes = cached;
			m_Done = true;
		}

		// The cached copy of url at that version, or a download that is then kept in the cache.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return LoadFromCacheOrDownload(url, version, 0u);
		}

		/// <summary>
		/// The crc argument is ignored in this stub. Unity checks the downloaded bundle against any
		/// nonzero CRC.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			byte[] cached = Caching.Get(url, version);
			if (cached != null) return new WWW(url, cached, true);
			return new WWW(url, null, null, version);
		}

		readonly int? m_CacheVersion;

		public string url { get; private set; }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 before the request ends and 1 after, unlike Unity, which reports the share
		/// downloaded so far.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public override bool keepWaiting { get { return !m_Done; } }

		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_Done ? m_Headers : new Dictionary<string, string>(); }
		}

		// The downloaded bytes read as a bundle (null when they are not one).
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_Done) return null;
				if (!m_AssetBundleRead)
				{
					m_AssetBundleRead = true;
					m_AssetBundle = AssetBundle.FromBytes(m_Bytes);
				}
				return m_AssetBundle;
			}
		}

		public void Dispose()
		{
			m_Cancel.Cancel();
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					if (File.Exists(uri.LocalPath))
					{
						m_Bytes = File.ReadAllBytes(uri.LocalPath);
						// A local file loaded through the cache is kept in it too, as a download is.
						if (m_CacheVersion.HasValue) Caching.Put(url, m_CacheVersion.Value, m_Bytes);
					}
					else m_Error = "Couldn't open file " + uri.LocalPath;
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
				{
					if (postData != null) request.Content = new ByteArrayContent(postData);
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
								request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
						Dictionary<string, string> got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						got["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) got[h.Key] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) got[h.Key] = string.Join(", ", h.Value);
						m_Headers = got;
						if (!response.IsSuccessStatusCode)
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						else if (m_CacheVersion.HasValue)
							Caching.Put(url, m_CacheVersion.Value, m_Bytes);
					}
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			finally
			{
				m_Done = true;
				Interlocked.Decrement(ref s_Pending);
			}
		}
	}
}
