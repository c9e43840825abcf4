/// <summary>
/// The configure of a quest location (UriOfQuest/UriOfPrefab_{name}.xml).
/// </summary>
public class LoadXmls_Questsetting : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.Quest;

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
