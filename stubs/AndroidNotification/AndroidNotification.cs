// Stand-in for the native local-notification plugin's Android notification record.

/// <summary>
/// One local notification as it is handed to PluginInterface.ScheduleLocalNotification.
/// </summary>
public class AndroidNotification
{
	public int id;
	public string tag;
	/// <summary>
	/// When it fires, in milliseconds since 1970-01-01 UTC.
	/// </summary>
	public long alarmEpochTime;
	public string title;
	public string message;
	public bool sound;
	public string data;
	public int repeatInterval;
}
