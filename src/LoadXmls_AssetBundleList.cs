/// <summary>
/// A package list read from the resource server (AssetBundleList_{name}.xml under UrlTarget.S3).
/// </summary>
public class LoadXmls_AssetBundleList : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.AssetBundleList_Of_WWW;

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
}
