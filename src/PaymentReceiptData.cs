/// <summary>
/// One receipt the store reports for a finished purchase: its transaction id and the receipt
/// text the payment api checks.
/// </summary>
public class PaymentReceiptData
{
	public string transactionId;
	public string receipt;

	public PaymentReceiptData(string transactionId, string receipt)
	{
		this.transactionId = transactionId;
		this.receipt = receipt;
	}
}
