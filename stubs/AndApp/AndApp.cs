// Stand-in for the AndApp platform SDK (sign-in, billing, push, tracking): no platform here, so no
// account is linked and no purchase is ever paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndApp
{
	/// <summary>
	/// A result code of the SDK with its message; code 0 means success.
	/// </summary>
	public class Error
	{
		public Error(int code, string message)
		{
			Code = code;
			Message = message;
		}

		public int Code { get; private set; }
		public string Message { get; private set; }
	}

	public static class SDK
	{
		public static bool IsInitialized { get { return true; } }
		public static string AppVersionName { get { return Application.version; } }
		public static int AppVersionCode { get { return 0; } }
	}

	/// <summary>
	/// The SDK's own storage folder; there is none here, so the caller falls back to its own.
	/// </summary>
	public static class Storage
	{
		public static string persistentDataPath { get { return string.Empty; } }
	}

	/// <summary>
	/// The signed-in user. No account is linked here, so there is no current session.
	/// </summary>
	public class UserSession
	{
		UserSession() { }

		public static UserSession GetCurrent()
		{
			return null;
		}

		public string PlayerID { get; private set; }

		public void GetIDToken(Action<Error, string> callback)
		{
			Dispatcher.Later(() => callback(null, string.Empty));
		}
	}

	public class Purchase
	{
		public string ProductId { get; set; }
		public string TransactionId { get; set; }
		public string Receipt { get; set; }
	}

	public class Product
	{
		public string ProductId { get; set; }
	}

	/// <summary>
	/// The store. A purchase comes back cancelled (code -21011), so nothing is owned.
	/// </summary>
	public static class Payment
	{
		const int PurchaseCancelled = -21011;

		public static event Action<Purchase> PurchaseSucceededEvent;
		public static event Action<Error, string> PurchaseFailedEvent;

		public static bool IsBillingSupported { get { return true; } }

		public static void RequestPurchase(string productId, string developerPayload)
		{
			Dispatcher.Later(() =>
			{
				if (PurchaseFailedEvent != null) PurchaseFailedEvent(new Error(PurchaseCancelled, "The purchase was cancelled."), productId);
			});
		}

		/// <summary>
		/// The purchases owned and not yet consumed.
		/// </summary>
		public static void GetPurchases(Action<Error, List<Purchase>> callback)
		{
			Dispatcher.Later(() => callback(null, new List<Purchase>()));
		}

		/// <summary>
		/// No product is on sale here, so every id comes back invalid.
		/// </summary>
		public static void GetProducts(string[] productIds, Action<Error, List<Product>, List<string>> callback)
		{
			Dispatcher.Later(() => callback(null, new List<Product>(), new List<string>(productIds)));
		}

		public static void ConsumePurchase(string transactionId, Action<Error> callback)
		{
			Dispatcher.Later(() => callback(null));
		}
	}

	/// <summary>
	/// Push registration; there is no push service here, so the token is empty.
	/// </summary>
	public static class NotificationServices
	{
		public static void RegisterForNotifications(Action<Error, string> callback)
		{
			Dispatcher.Later(() => callback(null, string.Empty));
		}
	}

	public class TrackerEvent
	{
		public TrackerEvent(string name) { Name = name; }

		public string Name { get; private set; }
	}

	public class EventBuilder
	{
		readonly string _Name;

		public EventBuilder(string name) { _Name = name; }

		public TrackerEvent Build() { return new TrackerEvent(_Name); }
	}

	/// <summary>
	/// Event tracking: the events are kept and logged, not sent.
	/// </summary>
	public static class Tracker
	{
		public static readonly List<TrackerEvent> Sent = new List<TrackerEvent>();

		public static void Send(TrackerEvent trackerEvent, Action<Error> callback)
		{
			Sent.Add(trackerEvent);
			Debug.Log("Tracker event (not sent): " + trackerEvent.Name);
			Dispatcher.Later(() => callback(null));
		}
	}

	public static class AndAppClient
	{
		/// <summary>
		/// The platform's page for this app; logged, as there is no platform client here.
		/// </summary>
		public static void OpenAppDetailPage()
		{
			Debug.Log("AndAppClient.OpenAppDetailPage (no platform client here)");
		}
	}

	/// <summary>
	/// Runs the SDK's callbacks on the next frame, as the platform would answer after the call.
	/// </summary>
	internal class Dispatcher : MonoBehaviour
	{
		static Dispatcher _Instance;
		static readonly Queue<Action> _Pending = new Queue<Action>();

		internal static void Later(Action action)
		{
			_Pending.Enqueue(action);
			if (_Instance != null) return;
			GameObject go = new GameObject("AndAppSDK");
			go.hideFlags = HideFlags.HideInHierarchy;
			DontDestroyOnLoad(go);
			_Instance = go.AddComponent<Dispatcher>();
		}

		void Update()
		{
			for (int count = _Pending.Count; count > 0; count--)
				_Pending.Dequeue()();
		}
	}
}

// Namespaces that files name on a using line only.
namespace AndApp.Packet
{
	/// <summary>
	/// Declares no members.
	/// </summary>
	public class PacketInfo
	{
	}
}

namespace AndAppSDK
{
	/// <summary>
	/// Declares no members.
	/// </summary>
	public class AndAppSDKInfo
	{
	}
}

namespace Andapp
{
	/// <summary>
	/// Declares no members.
	/// </summary>
	public class AndappInfo
	{
	}
}
