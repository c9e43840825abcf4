/// <summary>
/// Location with no prefab and no message table, for states that only run code.
/// </summary>
public class DummyLocation : LocationDefault<DummyLocation>
{
	public override string AutoComponentName()
	{
		return null;
	}

	public override void setMessageTable()
	{
	}
}
