// Stand-in for the install and sales tracking plugin (AsatPlugin): the events are logged, not sent.
using UnityEngine;

public static class AsatPlugin
{
	public static bool sandbox;

	public static void Track()
	{
		Debug.Log("AsatPlugin.Track (not sent)" + (sandbox ? " sandbox" : ""));
	}

	public static void EventWithPrice(string name, string currency, double price, int quantity)
	{
		string entry = name + " " + price + " " + currency + " x" + quantity;
		Debug.Log("AsatPlugin event (not sent): " + entry);
	}
}
