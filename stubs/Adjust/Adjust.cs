// Stand-in for the Adjust attribution SDK (com.adjust.sdk): the events are logged, not sent.
using UnityEngine;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { }

		public void setRevenue(double amount, string currency) { }
	}

	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("Adjust event (not sent)");
		}
	}
}
