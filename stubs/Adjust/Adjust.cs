// Stand-in for the Adjust attribution SDK (com.adjust.sdk): the events are kept and logged, not sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { EventToken = eventToken; }

		public string EventToken { get; private set; }
		public double Revenue { get; private set; }
		public string Currency { get; private set; }

		public void setRevenue(double amount, string currency)
		{
			Revenue = amount;
			Currency = currency;
		}
	}

	public static class Adjust
	{
		public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Tracked.Add(adjustEvent);
			Debug.Log("Adjust event (not sent): " + adjustEvent.EventToken + " " + adjustEvent.Revenue + " " + adjustEvent.Currency);
		}
	}
}
