/// <summary>
/// A configure included by an element (include="{file}@{content}"), read from UriOfPrefab/{file}.xml.
/// </summary>
public class LoadXmls_PrefabPartssetting : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.PrefabParts;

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
