/// <summary>
/// A location's configure: the contents its loaders build (UriOfPrefab/UriOfPrefab_{name}.xml).
/// </summary>
public class LoadXmls_Prefabsetting : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.Prefab;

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
