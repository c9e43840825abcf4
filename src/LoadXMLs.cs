/// <summary>
/// Auto component (":LoadXMLs") that reads the xml setting of its location
/// (UriOfXml/UriOfXml_{location}.xml) when it starts.
/// </summary>
public class LoadXMLs : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.Xml;

	public override LoaderSetting.pathType getStreamType()
	{
		return mytype;
	}

	protected override string getfilename(string name)
	{
		loadname = name;
		return LoaderSetting_Method.getApiPath(name, mytype);
	}

	public override void Load()
	{
		Load(loadname);
	}

	void Start()
	{
		if (!isStarted())
		{
			Load(LoadUri.getUriParent(transform));
		}
	}
}
