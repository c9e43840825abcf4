/*
 * Handles the shop menu. Each category pick switches to its shop state, hides the footer and
 * installs a back handler that restores the header and footer and returns to the root shop state.
 * The dialog helpers read a comma-separated message by key. They put its first two fields into the
 * message and its later fields into button labels, then pass a selector-to-button map to
 * DialogController. The two cost properties read named entries from the common master definitions.
 */
using System.Collections.Generic;
using UnityEngine;

internal class APEvent_Lobby_Shop : APEvent_Lobby_ChildBase
{
	public static int ExtendInventoryCost
	{
		get
		{
			// This value is looked up on every read, so it follows whatever the common definitions
			// hold at that moment.
			return MstDefinesGetter.GetCommon().costs["ExtendInventoryCost"];
		}
	}

	public static int RecoveryEnergyCost
	{
		get
		{
			return MstDefinesGetter.GetCommon().costs["RecoveryEnergyCost"];
		}
	}

	private void Shop_Select_Telmerio_Skin()
	{
		Debug.Log("APEvent_Lobby_Shop.Shop_Select_Telmerio_Skin");
		changeState(typeof(LLState_Lobby_ShopTelmerio));
		// Among the picks, only this one also hides the profile header, which OnBackButtonShop
		// shows again when it is in header-only mode.
		ParameterUserProfile.instance.ChangeParametor("OUT");
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeShopBackButton();
	}

	private void Shop_Select_Ticket()
	{
		Debug.Log("APEvent_Lobby_Shop.Shop_Select_Ticket");
		changeState(typeof(LLState_Lobby_ShopItem));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeShopBackButton();
	}

	private void Shop_Select_Coin()
	{
		Debug.Log("APEvent_Lobby_Shop.Shop_Select_Coin");
		changeState(typeof(LLState_Purchase));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeShopBackButton();
	}

	private void Shop_Select_Point()
	{
		Debug.Log("APEvent_Lobby_Shop.Shop_Select_Point");
		changeState(typeof(LLState_Lobby_ShopPoint));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeShopBackButton();
	}

	private void Shop_Select_Recovery()
	{
		Debug.Log("APEvent_Lobby_Shop.Shop_Select_Point");
		changeState(typeof(LLState_Lobby_ShopItemRecovery));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeShopBackButton();
	}

	private void Shop_Select_Parts()
	{
		Debug.Log("APEvent_Lobby_Shop.Shop_Select_Parts");
		changeState(typeof(LLState_Lobby_ShopParts));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
		changeShopBackButton();
	}

	private void Event_Select_Dummy()
	{
	}

	private void showDialog(string[] message, DialogController.Customize submitCustom, DialogController.Customize yesCustom, DialogController.Customize noCustom)
	{
		// Only buttons with a non-null setting get an entry, so a dialog can have just a submit
		// button, or just yes and no buttons.
		Dictionary<DialogController.selector, DialogController.Customize> setting = new Dictionary<DialogController.selector, DialogController.Customize>();
		if (submitCustom != null)
		{
			setting.Add(DialogController.selector.submit, submitCustom);
		}
		if (yesCustom != null)
		{
			setting.Add(DialogController.selector.yes, yesCustom);
		}
		if (noCustom != null)
		{
			setting.Add(DialogController.selector.no, noCustom);
		}
		DialogController.setActive(message, setting, DialogRequestManager.Request.RequestType.message);
	}

	private void showDialogSubmit(string messageKey, System.Action actionSubmit, params object[] param)
	{
		string dispMessage = Messages.@get(transform, messageKey, param);
		// A missing or empty message shows nothing; any other message needs at least three comma
		// fields, or the indexing throws.
		if (string.IsNullOrEmpty(dispMessage))
		{
			return;
		}
		// For example, "A,B,OK" gives the message {A, B} and a submit button labelled OK.
		string[] parts = dispMessage.Split(',');
		string[] message = new string[2] { parts[0], parts[1] };
		DialogController.Customize submit = new DialogController.Customize();
		submit.text = parts[2];
		submit.action = actionSubmit;
		showDialog(message, submit, null, null);
	}

	private void showDialogOkCancel(string messageKey, System.Action actionOk, System.Action actionCancel, params object[] param)
	{
		string dispMessage = Messages.@get(transform, messageKey, param);
		if (string.IsNullOrEmpty(dispMessage))
		{
			return;
		}
		string[] parts = dispMessage.Split(',');
		string[] message = new string[2] { parts[0], parts[1] };
		DialogController.Customize submit = new DialogController.Customize();
		submit.text = parts[2];
		submit.action = actionOk;
		// The first Customize becomes the yes button, and the variable is then reused for the no
		// button, which takes the fourth field as its label.
		DialogController.Customize yes = submit;
		submit = new DialogController.Customize();
		submit.text = parts[3];
		submit.action = actionCancel;
		showDialog(message, null, yes, submit);
	}

	private void showErrorDialog()
	{
		// The button only closes the dialog, and the message must have at least three comma
		// fields.
		string[] parts = Messages.@get(transform, "APEvent_Lobby_Shop.NetworkError").Split(',');
		string[] message = new string[2] { parts[0], parts[1] };
		DialogController.Customize submitDialog = new DialogController.Customize();
		submitDialog.text = parts[2];
		submitDialog.action = delegate
		{
			DialogController.setActive(false);
		};
		showDialog(message, submitDialog, null, null);
	}

	public void changeShopBackButton()
	{
		SetBackButtonAction(delegate
		{
			OnBackButtonShop();
		});
	}

	public void OnBackButtonShop()
	{
		Debug.Log("call APEvent_Lobby_Shop OnBackButtonShop {0}", GetType());
		// The header and footer are sent IN only when they are in header-only and
		// back-and-home-only modes.
		if (ParameterUserProfile.IsHeaderOnly())
		{
			ParameterUserProfile.instance.ChangeParametor("IN");
		}
		if (LobbyFooterController.IsFooterBackAndHomeOnly())
		{
			SystemBase<LobbyFooterController>.Instance.ChangeParametor("IN");
		}
		APEvent_Lobby_ChildBase.NextRootState(typeof(LLState_Lobby_Shop));
	}
}
