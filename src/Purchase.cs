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

	/// <summary>
	/// The payment runs from the screen's start, so that its resume check is over before the
	/// first purchase and a purchase left unfinished is taken up.
	/// </summary>
	public override void AutoComponentPostAction()
	{
		gameObject.AddComponent<PaymentControll>().messageTransform = transform;
		base.AutoComponentPostAction();
	}

	/// <summary>
	/// The product whose payment waits for the age page.
	/// </summary>
	private MstPaymentProduct.Data ageProduct;

	/// <summary>
	/// With no age saved, the age page is shown first and the payment waits for it; else the
	/// payment sends the saved age bracket.
	/// </summary>
	public void StartPayment(MstPaymentProduct.Data data)
	{
		PaymentControll.SelectAge age = AgeConfirmController.GetAge();
		if (age == PaymentControll.SelectAge.none)
		{
			ageProduct = data;
			(state as LLState_Purchase).changeState(typeof(LLState_PurchaseConfirmAge));
			return;
		}
		PaymentControll payment = gameObject.GetComponent<PaymentControll>();
		payment.Age = age;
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

	/// <summary>
	/// The age page agreed: back to the product list, and the payment that waited for it.
	/// </summary>
	public void StartAgePayment()
	{
		(state as LLState_Purchase).Back();
		StartPayment(ageProduct);
	}
}
