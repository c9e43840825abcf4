// Stand-in for the GrowthPush push-notification SDK: no push service here, so what it is given is
// kept and logged.
using System.Collections.Generic;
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

	public string ApplicationId { get; private set; }
	public Environment CurrentEnvironment { get; private set; }
	public readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
	public readonly List<string> Events = new List<string>();

	public void Initialize(string applicationId, string credentialId, Environment environment)
	{
		ApplicationId = applicationId;
		CurrentEnvironment = environment;
	}

	/// <summary>
	/// There is no device token to register here.
	/// </summary>
	public void RequestDeviceToken(string senderId) { }

	public void ClearBadge() { }

	public void TrackEvent(string name)
	{
		Events.Add(name);
		Debug.Log("GrowthPush event (not sent): " + name);
	}

	public void SetDeviceTags()
	{
		SetTag("Device", SystemInfo.deviceModel);
		SetTag("OS", SystemInfo.operatingSystem);
	}

	public void SetTag(string name, string value)
	{
		Tags[name] = value;
		Debug.Log("GrowthPush tag (not sent): " + name + "=" + value);
	}
}
