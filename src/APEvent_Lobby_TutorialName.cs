using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class APEvent_Lobby_TutorialName : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Static, so the last registered field and button are shared by every instance of this
	/// handler.
	/// </summary>
	private static UIInput m_input;

	private static GameObject m_btn;

	/// <summary>
	/// Waits 0.2 seconds, then one frame at a time while a dialog is open, so the coroutine
	/// finishes only once the dialog has closed.
	/// </summary>
	public static IEnumerator _corutine_OnDialog(GameObject aObj)
	{
		System.Action<string> okAction = delegate(string aNew)
		{
			if (m_input != null)
			{
				m_input.value = aNew;
			}
			// On confirm, the accepted name is written back into the field and the lobby is sent
			// to the home screen.
			APEvent_Lobby lobbyEvent = LocationEntityBase<BackGroundFrame>.getInstance().state.location_instance.GetComponentInChildren<APEvent_Lobby>();
			if (lobbyEvent != null)
			{
				lobbyEvent.SendMessage("Event_Select_Home");
			}
		};
		string[] info = Messages.@get(LocationEntityBase<Lobby_TutorialName>.getInstance().transform, "APEvent_Lobby_TutorialName.DispResult_TutorialName").Split(',');
		APEvent_Lobby_OtherNameModify.ChangeNickNameInfo(m_input.value, aObj, info, okAction);
		yield return new WaitForSeconds(0.2f);
		while (DialogController.IsActiveDialog)
		{
			yield return true;
		}
	}

	/// <summary>
	/// word_number picks the body field from the message, so the message needs at least five
	/// comma-separated fields for type 4.
	/// </summary>
	public static IEnumerator _corutine_OnDialogError(int word_number)
	{
		string[] info = Messages.@get(LocationEntityBase<Lobby_TutorialName>.getInstance().transform, "APEvent_Lobby_TutorialName.DispResult_TutorialName").Split(',');
		DispError(info, word_number);
		yield break;
	}

	/// <summary>
	/// The notice of a refused name: title info[0], body info[word_number] and one button
	/// (info[2]) that closes it. The first login's name screen (APEvent_NameModify) shows it too.
	/// </summary>
	public static void DispError(string[] info, int word_number)
	{
		Dictionary<DialogController.selector, DialogController.Customize> buttons = new Dictionary<DialogController.selector, DialogController.Customize>();
		Dictionary<DialogController.selector, DialogController.Customize> target = buttons;
		DialogController.selector key = DialogController.selector.submit;
		DialogController.Customize submitButton = new DialogController.Customize();
		submitButton.text = info[2];
		submitButton.action = delegate
		{
			DialogController.setActive(false);
		};
		target.Add(key, submitButton);
		Dictionary<DialogController.selector, DialogController.Customize> setting = buttons;
		DialogController.setActive(info[0], info[word_number], setting);
	}

	/// <summary>
	/// Trims the name in the field, then checks it. Type 1 means the name is valid; 3 means longer
	/// than nine characters and 4 means empty. Types above 1 are used as message field indexes.
	/// The first login's name screen (APEvent_NameModify) checks its name here too.
	/// </summary>
	public static int CheckName(UIInput input)
	{
		// Trimming first makes a name of only spaces count as empty.
		input.value = input.value.Trim();
		string tmp_NickName = input.value;
		int aType = 1;
		if (tmp_NickName.Length > 9)
		{
			aType = 3;
		}
		else if (string.IsNullOrEmpty(tmp_NickName))
		{
			aType = 4;
		}
		return aType;
	}

	private void Event_TutorialName()
	{
		if (DialogController.IsActiveDialog)
		{
			return;
		}
		if (m_input != null)
		{
			int aType = CheckName(m_input);
			if (aType > 1)
			{
				LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(_corutine_OnDialogError(aType));
				return;
			}
		}
		LocationEntityBase<BackGroundFrame>.getInstance().StartCoroutine(_corutine_OnDialog(gameObject));
	}

	public static void SetBackBtn_Enable(bool aFlag)
	{
		if (m_btn != null)
		{
			m_btn.SetActive(aFlag);
		}
	}

	private void SetTarget_Tutorial(VALVORIASendMessageTelegram args)
	{
		// The object stays hidden unless the second parameter says otherwise; bool.Parse throws on
		// anything but "true" or "false".
		args.gameObject.SetActive(false);
		string[] parameters = args.Parameter.Split(',');
		if (1 < parameters.Length)
		{
			args.gameObject.SetActive(bool.Parse(parameters[1]));
		}
		switch (parameters[0])
		{
		case "backbtn":
			m_btn = args.gameObject;
			break;
		case "name_field":
			// The input is looked up under this handler's own object, not under args.gameObject.
			m_input = gameObject.GetComponentInChildren<UIInput>();
			m_input.value = string.Empty;
			break;
		}
	}
}
