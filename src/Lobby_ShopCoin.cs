using System;
using UnityEngine;

public class Lobby_ShopCoin : LocationDefault<Lobby_ShopCoin>, IPurchaseNotification
{
	public GameObject bannerbox;
	public bool setbannerentry;
	public bool reloadable_bannerinfo =false;
	public GameObject originbannerline;
	public VALVORIASendMessageTelegram bannerobject;

	/// <summary>
	/// One-shot: each callback runs on the next enable or disable, then is reset to a no-op.
	/// </summary>
	public Action OnCallActive = ()=>{};

	public Action OnCallNonActive = ()=>{};
	
	private void OnEnable()
	{
		// Re-registers with Purchase on every enable.
		AutoComponentPostAction();
		OnCallActive();
		OnCallActive = () => {};
	}
	
	private void OnDisable()
	{
		OnCallNonActive();
		OnCallNonActive = () => {};
	}

	void IPurchaseNotification.updatePaidPoint(int paidPoint)
	{
		// Children without setPossessionPoint are skipped; the amount itself is not passed on.
		gameObject.BroadcastMessage("setPossessionPoint", SendMessageOptions.DontRequireReceiver);
	}
	
	public override void AutoComponentPostAction()
	{
		Purchase p = LocationEntityBase<Purchase>.getInstance();
		Debug.Log("PurchaseSelectProduct AutoComponentPostAction {0}", p != null ? p.GetHashCode() : 0);
		if (p != null)
		{
			p.SetNotification(this);
		}
		base.AutoComponentPostAction();
	}
	
	private void OnStartPayment(MstPaymentProduct.Data data)
	{
		Purchase p = LocationEntityBase<Purchase>.getInstance();
		Debug.Log("PurchaseSelectProduct OnStartPayment {0}", p != null ? p.GetHashCode() : 0);
		if (p != null)
		{
			p.StartPayment(data);
		}
	}
}
