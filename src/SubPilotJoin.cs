/// <summary>
/// A sub pilot joined from its master row (Mst) and the user's record (User). Either may be null.
/// </summary>
public class SubPilotJoin
{
	public MstSubPilot Mst;
	public SubPilotUserData User;
}
