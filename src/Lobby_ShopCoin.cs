using System;
using System.Collections;
using System.Collections.Generic;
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

	private List<GameObject> productRows = new List<GameObject>();
	
	private void OnEnable()
	{
		// Re-registers with Purchase on every enable.
		AutoComponentPostAction();
		StartCoroutine(ShowProducts());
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
	
	/// <summary>
	/// The product list, read each time the page is shown. Once it is read and the prefab has set
	/// the hidden row template (originbannerline) and the box of rows (bannerbox), each product gets
	/// a copy of the template: its "name" label shows the product and its button starts the payment.
	/// </summary>
	private IEnumerator ShowProducts()
	{
		var loader = gameObject.ReAddingComponent<LoadJsons_GetPaymentProductList>();
		while (!loader.isLoaded() || originbannerline == null || bannerbox == null)
		{
			yield return null;
		}
		originbannerline.SetActive(false);
		productRows.ForEach(Destroy);
		productRows.Clear();
		foreach (MstPaymentProduct.Data product in MstPaymentProductDataGetter.GetAll().Values)
		{
			MstPaymentProduct.Data data = product;
			GameObject row = FactoryPrefab.Create(originbannerline, bannerbox.transform, "product:" + data.product_id);
			row.SetActive(true);
			row.FindComponent<UILabel>("name").text = data.name;
			EventDelegate.Add(row.GetComponentInChildren<UIButton>().onClick, () => OnStartPayment(data));
			productRows.Add(row);
		}
		bannerbox.GetComponent<UIGrid>().Reposition();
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
