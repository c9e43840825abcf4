using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One request of a loader. filename is the path that LoaderSetting_Method.getApiPath built: an
/// absolute url is used as it stands, anything else is a file under StreamingAssets. Server api
/// calls (pathType.www) post form_collection; every other type is a plain read.
/// </summary>
public class WWWFactory : IDisposable
{
	public ILoadStreamUser from;
	public LoaderSetting.pathType streamtype;
	public string filename;
	/// <summary>
	/// Bundle that holds the text asset of this file when text comes from bundles.
	/// </summary>
	public string assetbundlename;
	public Dictionary<string, string> form_collection = new Dictionary<string, string>();
	public WWW wwwResponse;
	public Func<byte[]> getbyte;

	/// <summary>
	/// For a package loader: its package decides the path.
	/// </summary>
	public WWWFactory(ILoadStreamUser _from)
		: this(_from, _from.getStreamType(), _from.path, null)
	{
	}

	public WWWFactory(ILoadStreamUser _from, LoaderSetting.pathType _streamtype, string _filename, Dictionary<string, object> form)
	{
		from = _from;
		streamtype = _streamtype;
		filename = _filename;
		assetbundlename = (_filename != null && LoaderSetting.textasset_bundlename.ContainsKey(_filename))
			? LoaderSetting.textasset_bundlename[_filename]
			: LoaderSetting.bundlename[_streamtype];
		if (form != null)
		{
			form_collection = form.ToDictionary(c => c.Key, c => toFormValue(c.Value));
		}
		getbyte = () => wwwResponse != null ? wwwResponse.bytes : null;
	}

	/// <summary>
	/// Strings go as they are, null as empty, lists and objects as json.
	/// </summary>
	static string toFormValue(object v)
	{
		if (v == null) return string.Empty;
		if (v is string) return (string)v;
		if (v is bool || v.GetType().IsPrimitive || v is decimal || v is Enum)
		{
			return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
		}
		return LitJson.JsonMapper.ToJson(v);
	}

	public string Name
	{
		get { return from != null && from.assetbundle != null ? from.assetbundle.name : filename; }
	}

	public bool Onetime
	{
		get { return from != null && from.assetbundle != null && from.assetbundle.onetime; }
	}

	public int ContainsVersion
	{
		get { return from != null && from.assetbundle != null ? from.assetbundle.contains_version : 0; }
	}

	public uint ContainsCRC
	{
		get { return from != null && from.assetbundle != null ? from.assetbundle.crc : 0; }
	}

	/// <summary>
	/// The address this request reads.
	/// </summary>
	public string url
	{
		get
		{
			if (streamtype == LoaderSetting.pathType.AssetBundleFromWWW && from != null && from.assetbundle != null)
			{
				return string.Format(LoaderSetting.apiname[streamtype], LoaderSetting_Method.urltarget_instance.S3, Name, from.assetbundle.version, LoaderSetting_Method.getPlatformName());
			}
			if (filename.Contains("://"))
			{
				return filename;
			}
			return "file://" + System.IO.Path.Combine(Application.streamingAssetsPath, filename);
		}
	}

	public IEnumerator Connect()
	{
		if (streamtype == LoaderSetting.pathType.www)
		{
			var form = new WWWForm();
			foreach (var c in form_collection)
			{
				form.AddField(c.Key, c.Value);
			}
			wwwResponse = new WWW(url, form);
		}
		else
		{
			wwwResponse = new WWW(url);
		}
		yield break;
	}

	public void Dispose()
	{
		if (wwwResponse != null)
		{
			wwwResponse.Dispose();
			wwwResponse = null;
		}
		getbyte = null;
	}
}
