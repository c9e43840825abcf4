// Stand-in for the game's api server (not rebuilt): a listener on 127.0.0.1 that answers each call
// (index.php/{api name}) with the reply file replies/{api name}.json beside the program, or 404.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

public sealed class GameServer : IDisposable
{
	public sealed class Request
	{
		public string Api;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
	}

	/// <summary>
	/// The port of a new server: the environment variable GAME_SERVER_PORT, else 8080; 0 takes any
	/// free port.
	/// </summary>
	public static int Port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int port) ? port : 8080;

	/// <summary>
	/// The reply files, copied beside the program.
	/// </summary>
	public static readonly string RepliesFolder = Path.Combine(AppContext.BaseDirectory, "GameServer", "replies");

	readonly HttpListener listener = new HttpListener();
	readonly ConcurrentDictionary<string, Func<Request, byte[]>> replies = new ConcurrentDictionary<string, Func<Request, byte[]>>();
	public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
	public readonly string Root;

	public GameServer() : this(Port) { }

	public GameServer(int port)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Root = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Root);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>
	/// A reply of the caller's own for one api name, in place of its file: a JSON text, or a
	/// function of the request.
	/// </summary>
	public void Reply(string api, string json) { Reply(api, _ => json); }
	public void Reply(string api, Func<Request, string> reply) { replies[api] = req => Encoding.UTF8.GetBytes(reply(req)); }

	/// <summary>
	/// A file served as it is (a package), under its name.
	/// </summary>
	public void Reply(string api, byte[] body) { replies[api] = _ => body; }

	/// <summary>
	/// Drops the caller's own reply for api: its file answers again.
	/// </summary>
	public void Remove(string api)
	{
		Func<Request, byte[]> reply;
		replies.TryRemove(api, out reply);
	}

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

	/// <summary>
	/// The caller's own reply, else the endpoint (this server's root), else the file; null for none.
	/// </summary>
	byte[] Answer(Request request)
	{
		Func<Request, byte[]> reply;
		if (replies.TryGetValue(request.Api, out reply)) return reply(request);
		if (request.Api == "GetApiEndpoint") return Encoding.UTF8.GetBytes(Ok("[{\"api_endpoint\":\"" + Root + "\"}]"));
		string file = Path.Combine(RepliesFolder, request.Api + ".json");
		return request.Api.Length > 0 && File.Exists(file) ? File.ReadAllBytes(file) : null;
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
			var body = Answer(request);
			context.Response.StatusCode = body != null ? 200 : 404;
			context.Response.ContentType = "application/json";
			if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		listener.Close();
	}
}
