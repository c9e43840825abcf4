/// <summary>
/// A location's message table (Message/Message_{name}.xml).
/// </summary>
public class LoadXmls_Messages : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.Messages;

	public override LoaderSetting.pathType getStreamType()
	{
		return mytype;
	}

	protected override string getfilename(string name)
	{
		// Load() with no argument reuses the name stored here.
		loadname = name;
		return LoaderSetting_Method.getApiPath(name, mytype);
	}

	public override void Load()
	{
		Load(loadname);
	}
}
