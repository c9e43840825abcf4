/*
 * Collects a numeric room password through a dialog whose input field and two buttons are handed
 * in one at a time through Attach. Once all three are present, the dialog is made visible and then
 * hidden until needed. Typing stores the trimmed password. Decision validates it and runs the
 * decision callback, and Cancel clears it and runs the cancel callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendRoomPasswordDialog : MonoBehaviour
{
	CreateFriendRoomDialog _CreateDialog;

	[SerializeField]
	UIInput _PasswordInput;

	public string Password
	{
		get
		{
			// Null and empty both come back as string.Empty, so callers never see null, even after
			// ResetPassword.
			if (!_Password.IsNullOrEmpty())
			{
				return _Password;
			}

			return string.Empty;
		}
	}

	[SerializeField]
	string _Password;
	[SerializeField]
	GameObject _CancelButton;
	[SerializeField]
	GameObject _DecisionButton;

	System.Action _CancelCallback;
	public System.Action CancelCallback
	{
		set { _CancelCallback = value; }
	}

	System.Action _DecisionCallback;
	public System.Action DesicionCallback
	{
		set { _DecisionCallback = value; }
	}

	void InternalCall_SelectCancelCallback()
	{
		_Password = string.Empty;
		_PasswordInput.value = string.Empty;

		if (_CancelCallback != null)
		{
			_CancelCallback();
		}

		// Hides the dialog after the callback, whether or not a callback was set.
		gameObject.SetActive(false);
	}

	void InternalCall_SelectDecisionCallback()
	{
		bool isFalse = false;
		int integerParse = 0;
		// Accepts only text that int.TryParse reads as a number and that has no leading sign.
		// "0123" passes, while "+12", "-5", "12a" and out-of-range values such as "99999999999"
		// are rejected.
		if (Password.IsNullOrEmpty())
		{
			isFalse = true;
		}
		else if (!int.TryParse(Password, out integerParse))
		{
			isFalse = true;
		}
		else if (Password[0] == '+' || Password[0] == '-')
		{
			isFalse = true;
		}

		if (isFalse)
		{
			ShowPasswordErroe();
			return;
		}

		// Without a decision callback, the dialog stays open.
		if (_DecisionCallback != null)
		{
			_DecisionCallback();
			gameObject.SetActive(false);
		}
	}

	#region _PasswordErroe_
	string[] _PasswordErroeMessages;
	void ShowPasswordErroe()
	{
		_PasswordErroeMessages =
			Messages.get(LocationEntityBase<Lobby_BattleMatchingSelect>.getInstance().transform, "Lobby_BattleMatchingSelect.ShowPasswordErroe").Split(',');

		DialogController.setActive(_PasswordErroeMessages,
		new Dictionary<DialogController.selector, DialogController.Customize>()
		{
			{ DialogController.selector.DONE, new DialogController.Customize() {
				text = _PasswordErroeMessages[2],
				action = ()=> DialogController.setActive(false) }
			},
		}, DialogRequestManager.Request.RequestType.message);
	}
	#endregion

	#region _CreatePassword_
	void OnChangePassword()
	{
		// Trimmed here, so surrounding spaces never reach the validation.
		_Password = _PasswordInput.value.Trim();
	}
	#endregion

	public void Attach(VALVORIASendMessageTelegram args)
	{
		if (args.Parameter == "Password")
		{
			_PasswordInput = args.gameObject.GetComponent<UIInput>();
			gameObject.RemoveComponentImmediate<BRINENEX_Animator_Controll>();

			_PasswordInput.onChange.Add(new EventDelegate(this, "OnChangePassword"));
		}
		else if (args.Parameter == "Cancel")
		{
			_CancelButton = args.gameObject;
			LPDNGUI.AddEventTrigger(args.gameObject, this, "InternalCall_SelectCancelCallback");
		}
		else if (args.Parameter == "Decision")
		{
			_DecisionButton = args.gameObject;
			LPDNGUI.AddEventTrigger(args.gameObject, this, "InternalCall_SelectDecisionCallback");
		}

		// Runs on every Attach call but only acts once the input and both buttons are set. It
		// reverses the zero alpha set in Awake and hides the object.
		if (_PasswordInput && _CancelButton && _DecisionButton)
		{
			UIPanel panel = gameObject.GetComponent<UIPanel>();
			if (panel)
			{
				panel.alpha = 1.0f;
			}

			gameObject.SetActive(false);
		}
	}

	void Awake()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		if (panel)
		{
			panel.alpha = 0.0f;
		}
	}

	void OnEnable()
	{
		if (_PasswordInput == null)
		{
			return;
		}

		_PasswordInput.value = string.Empty;
	}

	public void ResetPassword()
	{
		_Password = null;
		if (_PasswordInput)
		{
			_PasswordInput.value = string.Empty;
		}
	}
}
