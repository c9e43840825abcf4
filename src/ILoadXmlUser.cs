/*
 * Component that loads an XML file through LoadXmlStream and reports to caller callbacks.
 * setAction sets them, and Load(name) resolves the path through the subclass's getfilename.
 */
using System.Xml;

using UnityEngine;

public abstract class ILoadXmlUser : ILoadStreamUser
{
    public XmlDocument data;
    public string xml;

	public string loadname;

	private System.Action onloaded=()=>{};

	private System.Action onmissing=()=>{};

	/// <summary>
	/// The Contains check keeps XmlDocument from entering the shared list twice.
	/// </summary>
	void setHiddenLoadingList() {
		if (!ILoadStreamingAssets.HiddenLoadingList.Contains(typeof(XmlDocument))) {
			ILoadStreamingAssets.HiddenLoadingList.Add(typeof(XmlDocument));			
		}
	}

	protected override bool isLoadingDialogView ()	{
		return false;
	}

    public override void setParams<T>(T val)//WWWのパラメトリック・プロパティ
    {
        data = val as XmlDocument;
		// Runs after data is set, so the callback can read it. data is null when val is not an
		// XmlDocument.
		onloaded();
        base.setParams(val);
    }

    public ILoadXmlUser Load(string name)
    {
		this.Load<XmlDocument, LoadXmlStream>(getfilename(name));
		return this;
    }

    public override void OnError(object message)
    {
        // Unlike the base handler, this logs nothing and skips actionOnError; it only records the
        // error and calls onmissing.
        error = message;
		onmissing();
    }

	protected abstract string getfilename(string name);

	/// <summary>
	/// Returns this so it can be chained with Load.
	/// </summary>
	public ILoadXmlUser setAction(System.Action _onloaded, System.Action _onmissing){
		this.onloaded=_onloaded;
		this.onmissing=_onmissing;
		return this;
	}
}
