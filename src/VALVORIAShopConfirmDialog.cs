/*
 * Fills in the labels of the purchase confirmation popup after each prefab is set up. PostAction
 * chooses the work by prefab name. The three age button prefabs each get one comma-separated
 * button text, picked by the Button enum index. The window prefab gets five pipe-separated texts
 * ordered as DlgText, and other prefab names are ignored.
 */
using System;
using UnityEngine;

[locationUses(typeof(Purchase))]
public class VALVORIAShopConfirmDialog : VALVORIAShopBase
{
	public override void preAction()
	{
		base.preAction();
	}

	/// <summary>
	/// Each member's position is its index into the button text list, so this order must match the
	/// comma order in the message.
	/// </summary>
	private enum Button
	{
		btn_16under,
		btn_16over,
		btn_20over,
	}

	private enum DlgText
	{
		title,
		message,
		limit_16under,
		limit_16over,
		limit_20over,
	}

	public override void PostAction()
	{
		base.PostAction();

		if (null == newpref) return;

		Transform rootTransform = newpref.transform;
		string prefName = newpref.name;

		switch (prefName)
		{
		case "popup_btn_16under":
			this.setupButton(rootTransform, (int)Button.btn_16under);
			break;

		case "popup_btn_16over":
			this.setupButton(rootTransform, (int)Button.btn_16over);
			break;

		case "popup_btn_20over":
			this.setupButton(rootTransform, (int)Button.btn_20over);
			break;

		case "popup_window":
			this.setupWindow(rootTransform);
			break;

		default:
			break;
		}
	}

	private void setupButton(Transform item, int mesIndex)
	{
		string[] texts = Messages.get(LocationEntityBase<Purchase>.getInstance().transform, "APEvent_Purchase.ButtonText").Split(',');
		// When the message has too few parts for the index, the label is left unchanged instead of
		// throwing.
		if (texts == null || texts.Length <= mesIndex) return;
		
		this.setLabel(item, "Label", texts[mesIndex]);
	}

	private void setupWindow(Transform item)
	{
		PurchaseSetting setting = ILoadJsonUserDefault<PurchaseSetting>.GetInstance().Get("0");
		// The limits are formatted with "#,#", so 10000 becomes "10,000" and a zero limit becomes
		// an empty string.
		string[] texts = Messages.get(LocationEntityBase<Purchase>.getInstance().transform, "APEvent_Purchase.DialogText", new object[] { setting.paid_limit_tier1.ToString("#,#"), setting.paid_limit_tier2.ToString("#,#") }).Split('|');
		// All five DlgText parts are required; with fewer, no label is set.
		if (texts == null || texts.Length < Enum.GetValues(typeof(DlgText)).Length) return;
		
		this.setLabel(item, "Label_title", texts[(int)DlgText.title]);
		this.setLabel(item, "Label_text", texts[(int)DlgText.message]);
		this.setLabel(item, "Label_16under", texts[(int)DlgText.limit_16under]);
		this.setLabel(item, "Label_16over", texts[(int)DlgText.limit_16over]);
		this.setLabel(item, "Label_20over", texts[(int)DlgText.limit_20over]);
	}
}
