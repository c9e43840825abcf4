using System;
using System.Reflection;
using UnityEngine;
using LitJson;

/// <summary>
/// Reads a game server reply. The reply is a json object:
/// {"result":"...", "result_code":0, "result_info":"...", "data_status":0, "data":[rows]}.
/// The envelope goes into the caller's response_container. result_code 0 hands the reply on to
/// setParams and OnLoad; any other code is an error: OnError gets result_info, and then, when
/// "result" names one of LoadRecoverActions (toTitle, toLogin, toRetry, toMaintenance...), that
/// action runs.
/// </summary>
public class LoadJsonsNlib : ILoadStreamingAssets
{
	protected override void ExecuteAction<T>(Action<T> callback, string str)
	{
		var result = new ThreadAction.ThreadResult(typeof(T));
		result.checkItem = true;
		result.job = () => result.item = JsonMapper.ToObject<T>(str);

		ThreadAction.StartCoroutineAsync(typeof(LoadJsonsNlib), result.job, callback, ref result);
	}

	protected override void ExecuteAction<T>(Action<T> callback, Action<string> onerror, WWW www)
	{
		Action<T> checkResult = (T reply) => {
			var message = readEnvelope(reply as JsonData);
			if (message == null)
			{
				callback(reply);
			}
			else
			{
				// Kept before onerror, so that a loader whose OnError skips the base is done too
				// (isLoaded) and leaves the request queue.
				info.From.error = message;
				onerror(message);
				recover(info.From.response_container.result);
			}
		};
		getwww_threadresult = new ThreadAction.ThreadResult(www.url);
		OnWWWTextReadyAction = () =>
		{
			ExecuteAction<T>(checkResult, getwww_threadresult.item as string);
		};
		wwwFactoryCache.from.StartCoroutine(GetWWWText(www.text, OnWWWTextReady, onerror));
	}

	/// <summary>
	/// Copies the envelope into response_container. Returns null for a good reply, else the error
	/// message.
	/// </summary>
	string readEnvelope(JsonData reply)
	{
		if (reply == null || !reply.IsObject)
		{
			return "reply is not a json object";
		}
		var c = info.From.response_container;
		c.result = readString(reply, "result");
		c.result_info = readString(reply, "result_info");
		c.result_code = readInt(reply, "result_code");
		c.data_status = readInt(reply, "data_status");
		if (c.result_code == 0)
		{
			return null;
		}

		info.errorInfo = new ILoadStreamInfo.ErrorInfo() { code = c.result_code, message = c.result_info };
		return string.Format("result_code {0}: {1}", c.result_code, c.result_info);
	}

	/// <summary>
	/// Runs the LoadRecoverActions action of that name, if there is one.
	/// </summary>
	void recover(string name)
	{
		var action = string.IsNullOrEmpty(name) ? null : typeof(LoadRecoverActions).GetField(name, BindingFlags.Public | BindingFlags.Static);
		if (action != null && action.FieldType == typeof(Action<ILoadStreamInfo>))
		{
			((Action<ILoadStreamInfo>)action.GetValue(null))(info);
		}
	}

	static string readString(JsonData reply, string key)
	{
		return reply.ContainsKey(key) && reply[key] != null ? reply[key].ToString() : null;
	}

	static int readInt(JsonData reply, string key)
	{
		int v = 0;
		if (reply.ContainsKey(key) && reply[key] != null)
		{
			int.TryParse(reply[key].ToString(), out v);
		}
		return v;
	}
}
