/// <summary>
/// The texts of a story sequence (AdvText/Txt_{name}.xml).
/// </summary>
public class LoadXmls_VSequenceMessages : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.VSequenceMessage;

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
