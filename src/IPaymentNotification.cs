/// <summary>
/// Receiver of InAppPurchaseManager's reports, polled from its Update. The last* calls return true
/// once handled, which clears the report; false has it reported again next frame.
/// </summary>
public interface IPaymentNotification
{
	void processing(InAppPurchaseManager manager, bool paymenting);

	void paymentInfo(InAppPurchaseManager manager, PaymentReceiptData[] receipts, string transactionIds);

	bool lastErrorInfo(InAppPurchaseManager manager, string[] lastErrorMessages, string[] lastErrorInvalidProductIds);

	bool lastCancelInfo(InAppPurchaseManager manager);

	bool lastDeferredInfo(InAppPurchaseManager manager);
}
