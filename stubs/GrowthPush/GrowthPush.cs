// Stand-in for the GrowthPush push-notification SDK: no push service here, so what it is given is
// logged.
using UnityEngine;

public class GrowthPush
{
	public enum Environment
	{
		Unknown,
		Development,
		Production
	}

	static readonly GrowthPush _Instance = new GrowthPush();

	public static GrowthPush GetInstance() { return _Instance; }

	public void Initialize(string applicationId, string credentialId, Environment environment) { }

	/// <summary>
	/// There is no device token to register here.
	/// </summary>
	public void RequestDeviceToken(string senderId) { }

	public void ClearBadge() { }

	public void TrackEvent(string name)
	{
		Debug.Log("GrowthPush event (not sent): " + name);
	}

	public void SetDeviceTags()
	{
		SetTag("Device", SystemInfo.deviceModel);
		SetTag("OS", SystemInfo.operatingSystem);
	}

	public void SetTag(string name, string value)
	{
		Debug.Log("GrowthPush tag (not sent): " + name + "=" + value);
	}
}
