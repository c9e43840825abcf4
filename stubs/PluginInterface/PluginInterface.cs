// Stand-in for the native device plugin (PluginInterface): local notifications, push id, store
// page and compression. The device parts are kept and logged here, not shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class PluginInterface
{
	// scheduled notifications by tag and id
	static readonly Dictionary<string, AndroidNotification> _Scheduled = new Dictionary<string, AndroidNotification>();

	public static void Initialize(string receiverName) { }

	/// <summary>
	/// The push device token; there is no push service here.
	/// </summary>
	public static byte[] GetDeviceToken() { return null; }

	public static string GetPushIDString() { return string.Empty; }

	public static void LaunchAppStore(string bundleIdentifier)
	{
		Debug.Log("PluginInterface.LaunchAppStore (not opened here): " + bundleIdentifier);
	}

	/// <summary>
	/// Raw DEFLATE of the first inputLength bytes of input into output at the given level (0-9);
	/// returns the number of bytes written.
	/// </summary>
	public static int GZDeflate(byte[] output, byte[] input, int inputLength, int level)
	{
		using (MemoryStream compressed = new MemoryStream())
		{
			using (DeflateStream deflate = new DeflateStream(compressed, new ZLibCompressionOptions { CompressionLevel = level }))
				deflate.Write(input, 0, inputLength);
			byte[] bytes = compressed.ToArray();
			Array.Copy(bytes, output, bytes.Length);
			return bytes.Length;
		}
	}

	public static void ScheduleLocalNotification(AndroidNotification notification)
	{
		_Scheduled[Key(notification.tag, notification.id)] = notification;
		Debug.Log("Local notification scheduled (not shown here): " + notification.tag + " at " + DateTimeOffset.FromUnixTimeMilliseconds(notification.alarmEpochTime).UtcDateTime.ToString("u") + " " + notification.message);
	}

	/// <summary>
	/// Whether the notification is scheduled and has not fired yet.
	/// </summary>
	public static bool CheckScheduledNotification(string tag, int id)
	{
		AndroidNotification notification;
		return _Scheduled.TryGetValue(Key(tag, id), out notification) && !HasFired(notification);
	}

	/// <summary>
	/// Whether the notification's time has come, so the device has shown it.
	/// </summary>
	public static bool CheckReceivedNotification(string tag, int id)
	{
		AndroidNotification notification;
		return _Scheduled.TryGetValue(Key(tag, id), out notification) && HasFired(notification);
	}

	public static string GetScheduledNotificationData(string tag, int id)
	{
		AndroidNotification notification;
		return _Scheduled.TryGetValue(Key(tag, id), out notification) ? notification.data : null;
	}

	public static void CancelLocalNotification(string tag, int id)
	{
		_Scheduled.Remove(Key(tag, id));
	}

	public static void CancelAllLocalNotifications(int[] ids)
	{
		List<int> cancelled = new List<int>(ids);
		foreach (var pair in new List<KeyValuePair<string, AndroidNotification>>(_Scheduled))
		{
			if (cancelled.Contains(pair.Value.id))
				_Scheduled.Remove(pair.Key);
		}
	}

	/// <summary>
	/// Clears the notifications already received.
	/// </summary>
	public static void ClearLocalNotifications()
	{
		foreach (var pair in new List<KeyValuePair<string, AndroidNotification>>(_Scheduled))
		{
			if (HasFired(pair.Value))
				_Scheduled.Remove(pair.Key);
		}
	}

	static string Key(string tag, int id) { return tag + "#" + id; }

	static bool HasFired(AndroidNotification notification)
	{
		return notification.repeatInterval == 0 && notification.alarmEpochTime <= DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
