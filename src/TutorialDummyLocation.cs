/// <summary>
/// Location with no prefab and no message table, held while the tutorial battle is built.
/// </summary>
public class TutorialDummyLocation : LocationDefault<TutorialDummyLocation>
{
	public override string AutoComponentName()
	{
		return null;
	}

	public override void setMessageTable()
	{
	}
}
