// Stand-in for the native local-notification plugin's repeat units.

public class LocalNotificationUnit
{
	/// <summary>
	/// How often a notification repeats.
	/// </summary>
	public enum CalendarUnit
	{
		None = 0
	}
}
