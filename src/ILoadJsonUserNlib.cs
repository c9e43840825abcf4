using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// A call to the game server. The request waits its turn in LoadStreamAccessManager, then posts
/// getNlibPostParameter to the api named by getMyApiName. LoadJsonsNlib reads the reply envelope
/// (TJson) into response_container; here its data_status goes to OnDataStatus and its "data" rows
/// fill the table as TItem, keyed by index.
/// </summary>
public class ILoadJsonUserNlib<TJson, TItem> : ILoadJsonUserDefault<TItem>
	where TJson : JsonData
	where TItem : class
{
	/// <summary>
	/// Key of the rows in the reply envelope.
	/// </summary>
	public static readonly string DATA_KEY = "data";

	/// <summary>
	/// Reply types whose calls show no loading layer (ILoadStreamingAssets.HiddenLoadingList).
	/// </summary>
	protected static List<System.Type> HiddenLoadingList
	{
		get { return ILoadStreamingAssets.HiddenLoadingList; }
	}

	/// <summary>
	/// Set while the request waits in LoadStreamAccessManager; its turn calls Load again.
	/// </summary>
	bool isQueued;

	/// <summary>
	/// The live loader of this reply and row type, or null when the last one of its row type is
	/// another call.
	/// </summary>
	public static new ILoadJsonUserNlib<TJson, TItem> GetInstance()
	{
		return ILoadJsonUserDefault<TItem>.GetInstance() as ILoadJsonUserNlib<TJson, TItem>;
	}

	public override LoaderSetting.pathType getStreamType()
	{
		return LoaderSetting.pathType.www;
	}

	public override string getApiName()
	{
		return LoaderSetting_Method.getApiPath(getMyApiName(), getStreamType(), null);
	}

	/// <summary>
	/// POSTするパラメーター
	/// </summary>
	protected virtual Dictionary<string, object> getNlibPostParameter()
	{
		return new Dictionary<string, object>();
	}

	/// <summary>
	/// The call's parameters, with the session of the login (session_id, session_id2, user_token)
	/// added when there is one.
	/// </summary>
	public override Dictionary<string, object> getPostMessage()
	{
		var param = getNlibPostParameter() ?? new Dictionary<string, object>();
		var session = Account.Param;
		var values = new Dictionary<string, string>() {
			{ "session_id", session.session_id },
			{ "session_id2", session.session_id2 },
			{ "user_token", session.user_token },
		};
		foreach (var v in values)
		{
			if (!string.IsNullOrEmpty(v.Value) && !param.ContainsKey(v.Key))
			{
				param.Add(v.Key, v.Value);
			}
		}
		return param;
	}

	/// <summary>
	/// 通信前処理: false skips the request and calls OnMissmatched instead.
	/// </summary>
	protected virtual bool accessCheck()
	{
		return true;
	}

	/// <summary>
	/// 通信を行えない場合: the load ends without a request.
	/// </summary>
	protected virtual void OnMissmatched()
	{
		setLoaded(true);
	}

	/// <summary>
	/// The first call queues the request; LoadStreamAccessManager calls Load again on its turn.
	/// </summary>
	public override void Load()
	{
		if (!isQueued)
		{
			isQueued = true;
			LoadStreamAccessManager.AddInstance(this);
			return;
		}
		isQueued = false;

		if (!accessCheck())
		{
			setStarted();
			OnMissmatched();
			return;
		}
		this.Load<TJson, LoadJsonsNlib>(getApiName());
	}

	/// <summary>
	/// Runs on the whole "data" value before its rows are read.
	/// </summary>
	protected virtual JsonData setParamPreFilter(JsonData val)
	{
		return val;
	}

	/// <summary>
	/// Runs on each row while it is still json.
	/// </summary>
	protected virtual void setParamExtensionParseBefore(ref JsonData val)
	{
	}

	public new Dictionary<string, TItem> GetAll(bool flag)
	{
		return data;
	}

	/// <summary>
	/// The reply reaches here only with result_code 0. Its data_status goes to OnDataStatus, then
	/// each row of "data" (an array, or one object) is read as TItem. An empty index becomes the
	/// row's position, e.g. the third row gets "2".
	/// </summary>
	public override void setParams<Tresult>(Tresult val)
	{
		var json = val as JsonData;
		if (isLoaded() || json == null)
		{
			return;
		}

		OnDataStatus(response_container.data_status);

		JsonData rows = (json.IsObject && json.ContainsKey(DATA_KEY)) ? json[DATA_KEY] : null;
		if (rows == null)
		{
			return;
		}
		rows = setParamPreFilter(rows);
		if (rows == null)
		{
			return;
		}

		var list = new List<JsonData>();
		if (rows.IsArray)
		{
			foreach (JsonData row in rows)
			{
				list.Add(row);
			}
		}
		else if (rows.IsObject)
		{
			list.Add(rows);
		}

		var t = 0;
		foreach (var r in list)
		{
			JsonData row = r;
			setParamExtensionParseBefore(ref row);

			TItem item = row == null ? null : JsonMapper.ToObject<TItem>(row.ToJson());
			string key = null;

			ISetting _ISETTING = item as ISetting;
			if (_ISETTING != null)
			{
				setParamExtension(ref _ISETTING);
				item = _ISETTING as TItem;
				key = _ISETTING.index;
			}
			else if (row != null && row.IsObject && row.ContainsKey("index") && row["index"] != null)
			{
				key = row["index"].ToString();
			}

			key = string.IsNullOrEmpty(key) ? t.ToString() : key;
			if (_ISETTING != null)
			{
				_ISETTING.index = key;
			}
			Add(key, item);
			t++;
		}
	}
}
