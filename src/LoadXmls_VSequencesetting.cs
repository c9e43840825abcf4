/// <summary>
/// The configure of a story sequence location (AdvSequence/Adv_{name}.xml).
/// </summary>
public class LoadXmls_VSequencesetting : ILoadXmlUser
{
	public static LoaderSetting.pathType mytype = LoaderSetting.pathType.VSequence;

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
