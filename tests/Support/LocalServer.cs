using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace Tests
{
	/// <summary>
	/// The game's api server as a test sees it: a listener on 127.0.0.1 that answers each call
	/// (index.php/{api name}) with the reply the test gave for that name, and keeps every request.
	/// </summary>
	public sealed class LocalServer : IDisposable
	{
		public sealed class Request
		{
			public string Api;
			public Dictionary<string, string> Form = new Dictionary<string, string>();
		}

		readonly HttpListener listener = new HttpListener();
		readonly ConcurrentDictionary<string, Func<Request, byte[]>> replies = new ConcurrentDictionary<string, Func<Request, byte[]>>();
		public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
		public readonly string Root;

		public LocalServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Root = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Root);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The reply for one api name: a JSON text, or a function of the request.
		/// </summary>
		public void Reply(string api, string json) { Reply(api, _ => json); }
		public void Reply(string api, Func<Request, string> reply) { replies[api] = req => Encoding.UTF8.GetBytes(reply(req)); }

		/// <summary>
		/// A file served as it is (a package), under its name.
		/// </summary>
		public void Reply(string api, byte[] body) { replies[api] = _ => body; }

		/// <summary>
		/// A reply in the server's envelope: result_code 0, the data status and the rows.
		/// </summary>
		public static string Ok(string rowsJson, int dataStatus = 0)
		{
			return "{\"result\":\"\",\"result_code\":0,\"result_info\":\"\",\"data_status\":" + dataStatus + ",\"data\":" + rowsJson + "}";
		}

		public static string Error(int code, string info, string result = "")
		{
			return "{\"result\":\"" + result + "\",\"result_code\":" + code + ",\"result_info\":\"" + info + "\",\"data_status\":0,\"data\":[]}";
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				var request = new Request { Api = context.Request.Url.AbsolutePath.Substring(context.Request.Url.AbsolutePath.LastIndexOf('/') + 1) };
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					var form = HttpUtility.ParseQueryString(reader.ReadToEnd());
					foreach (string key in form.Keys) if (key != null) request.Form[key] = form[key];
				}
				Requests.Enqueue(request);
				Func<Request, byte[]> reply;
				var body = replies.TryGetValue(request.Api, out reply) ? reply(request) : new byte[0];
				context.Response.StatusCode = reply != null ? 200 : 404;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
