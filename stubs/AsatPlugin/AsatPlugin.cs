// Stand-in for the install and sales tracking plugin (AsatPlugin): the events are kept and logged,
// not sent.
using System.Collections.Generic;
using UnityEngine;

public static class AsatPlugin
{
	public static bool sandbox;
	public static readonly List<string> Events = new List<string>();

	public static void Track()
	{
		Events.Add("launch");
		Debug.Log("AsatPlugin.Track (not sent)" + (sandbox ? " sandbox" : ""));
	}

	public static void EventWithPrice(string name, string currency, double price, int quantity)
	{
		string entry = name + " " + price + " " + currency + " x" + quantity;
		Events.Add(entry);
		Debug.Log("AsatPlugin event (not sent): " + entry);
	}
}
