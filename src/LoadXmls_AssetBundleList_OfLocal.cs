/// <summary>
/// A package list read from StreamingAssets (AssetBundle/AssetBundleList_{name}.xml).
/// </summary>
public class LoadXmls_AssetBundleList_OfLocal : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.AssetBundleList_Of_Local;

	public override LoaderSetting.pathType getStreamType()
	{
		return mytype;
	}

	protected override string getfilename(string name)
	{
		// The name is stored so that the parameterless Load() can reload the last file asked for.
		loadname = name;
		return LoaderSetting_Method.getApiPath(name, mytype);
	}

	public override void Load()
	{
		Load(loadname);
	}
}
