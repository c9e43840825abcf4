using UnityEngine;

/// <summary>
/// Purchase screen. Its pages (product list, law, history...) are states of LLState_Purchase; the
/// payment itself runs in a PaymentControll on this location.
/// </summary>
public class Purchase : LocationDefault<Purchase>
{
	/// <summary>
	/// Amount paid in the current period, as the server last reported it (owner profile or
	/// payment result); the age limits are checked against it.
	/// </summary>
	public static int PeriodPaymentPrice;

	private IPurchaseNotification notification;

	/// <summary>
	/// The screen told when the paid points change; the last one set replaces the one before.
	/// </summary>
	public void SetNotification(IPurchaseNotification target)
	{
		notification = target;
	}

	public void StartPayment(MstPaymentProduct.Data data)
	{
		PaymentControll payment = gameObject.GetComponent<PaymentControll>();
		if (payment == null)
		{
			payment = gameObject.AddComponent<PaymentControll>();
			payment.messageTransform = transform;
		}

		payment.StartPayment(data, (status, result) =>
		{
			if (result == null)
			{
				return;
			}
			PeriodPaymentPrice = result.periodPaymentPrice;
			if (notification != null)
			{
				notification.updatePaidPoint(result.paidPoint);
			}
		});
	}
}
