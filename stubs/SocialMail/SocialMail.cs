// Stand-in for the native mail and share plugin (SocialMail): a message is logged, not sent.
using System.Collections.Generic;
using UnityEngine;

public static class SocialMail
{
	public static string linefeed = "\n";

	public static readonly List<string> Sent = new List<string>();

	/// <summary>
	/// Shares the text through the device's share sheet.
	/// </summary>
	public static void Send(string text)
	{
		Sent.Add(text);
		Debug.Log("SocialMail (not sent):\n" + text);
	}

	/// <summary>
	/// Opens a mail to the address with the title and body.
	/// </summary>
	public static void Send(string address, string title, string body)
	{
		Sent.Add("To: " + address + linefeed + "Subject: " + title + linefeed + body);
		Debug.Log("SocialMail to " + address + " (not sent): " + title + "\n" + body);
	}
}
