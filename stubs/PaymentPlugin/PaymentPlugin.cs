// Stand-in for the native in-app purchase plugin (PaymentPlugin): no store here, so every purchase
// comes back cancelled and nothing is paid.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store as the game polls it: a purchase request ends at once, as cancelled, unless a test
/// has set NextPurchaseReceipt. Test mode is only remembered; it never lets a purchase through.
/// </summary>
public static class PaymentPlugin
{
	class Receipt
	{
		public string TransactionId;
		public string ProductId;
		public string Data;
	}

	static readonly List<Receipt> _Receipts = new List<Receipt>();
	static readonly List<string> _ErrorTransactionIds = new List<string>();
	static readonly List<string> _InvalidProductIds = new List<string>();
	static bool _LastError;
	static bool _LastCancel;
	static bool _LastDeferred;
	static bool _TestMode;

	/// <summary>
	/// Test hook, set by nothing in the game: the next RequestProductData succeeds with this
	/// receipt under a new transaction id, then the hook clears.
	/// </summary>
	public static string NextPurchaseReceipt;

	public static void Initialize(int gameId, string base64EncodedPublicKey, string option)
	{
		Debug.Log("PaymentPlugin.Initialize: game " + gameId + " (no store here)");
	}

	public static void SetupInAppPurchaseManager() { }

	public static void ReleaseInAppPurchaseManager() { }

	public static bool CanMakePurchases() { return true; }

	public static bool IsPurchaseProcessing() { return false; }

	public static bool IsPaymenting() { return false; }

	/// <summary>
	/// Starts a purchase of the product; the outcome is there when this returns.
	/// </summary>
	public static bool RequestProductData(string productId)
	{
		string receipt = NextPurchaseReceipt;
		NextPurchaseReceipt = null;
		if (receipt == null)
		{
			_LastCancel = true;
			return true;
		}
		_Receipts.Add(new Receipt { TransactionId = Guid.NewGuid().ToString(), ProductId = productId, Data = receipt });
		return true;
	}

	/// <summary>
	/// No product is on sale here, so every id is kept as invalid.
	/// </summary>
	public static bool RequestProductDetails(string[] productIds)
	{
		_InvalidProductIds.Clear();
		_InvalidProductIds.AddRange(productIds);
		return true;
	}

	public static bool FinishTransaction(string transactionId)
	{
		return _Receipts.RemoveAll(r => r.TransactionId == transactionId) > 0;
	}

	public static int GetTransactionCount() { return _Receipts.Count; }

	// The ids in one string, comma-separated, as the game passes them on to the server.
	public static string GetTransactionIds() { return string.Join(",", _Receipts.ConvertAll(r => r.TransactionId).ToArray()); }

	public static int GetReceiptListSize() { return _Receipts.Count; }

	public static string GetReceiptListAtIndex_TransactionId(int index) { return _Receipts[index].TransactionId; }

	public static string GetReceiptListAtIndex_ReceiptStr(int index) { return _Receipts[index].Data; }

	public static int GetLastErrorTransactionListSize() { return _ErrorTransactionIds.Count; }

	public static string GetLastErrorTransactionListAtIndex(int index) { return _ErrorTransactionIds[index]; }

	public static int GetLastInvalidProductListSize() { return _InvalidProductIds.Count; }

	public static string GetLastInvalidProductListAtIndex(int index) { return _InvalidProductIds[index]; }

	public static bool IsPurchaseLastError() { return _LastError; }

	public static bool IsPurchaseLastCancel() { return _LastCancel; }

	public static bool IsPurchaseLastDeferred() { return _LastDeferred; }

	public static bool ClearPurchaseLastError()
	{
		_LastError = false;
		_ErrorTransactionIds.Clear();
		return true;
	}

	public static bool ClearPurchaseLastCancel()
	{
		_LastCancel = false;
		return true;
	}

	public static bool ClearPurchaseLastDeferred()
	{
		_LastDeferred = false;
		return true;
	}

	public static bool IsPurchaseTestMode() { return _TestMode; }

	public static void SetPurchaseTestMode(bool val) { _TestMode = val; }

	public static int GetTestProductPrice(string productId) { return 0; }
}
