
/// <summary>
/// Notes on a loader or factory class the location it works for.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class)]
public class locationUses : System.Attribute
{
	public System.Type location;

	public locationUses(System.Type location)
	{
		this.location = location;
	}
}
