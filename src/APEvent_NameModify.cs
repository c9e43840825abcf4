using UnityEngine;

/// <summary>
/// The name entry of the first login: a name of 1 to 9 letters typed in its field is sent
/// (APEvent_Lobby_OtherNameModify.ChangeNickNameInfo), and once the server accepts it the screen's
/// state closes, so that the login goes on (LLState_NameModify.next).
/// </summary>
internal class APEvent_NameModify : AttachPrefabEvent_Base
{
	/// <summary>
	/// Static, as in the other name screens: the field registers itself in Start, while the decide
	/// button is another instance.
	/// </summary>
	private static UIInput m_input;

	private void Start()
	{
		if (name.Equals("field_name"))
		{
			m_input = gameObject.GetComponentInChildren<UIInput>();
			m_input.value = string.Empty;
		}
	}

	/// <summary>
	/// Element 0 is the title and element 2 the button; 3 is the notice of a name longer than nine
	/// letters and 4 of an empty one, the other elements the server's answers (ChangeNickNameInfo).
	/// </summary>
	private static string[] Info()
	{
		return Messages.get(LocationEntityBase<NameModify>.getInstance().transform, "APEvent_NameModify.DispResult").Split(',');
	}

	private void Event_Name_Decide()
	{
		if (DialogController.IsActiveDialog)
		{
			return;
		}
		// The check and its notices are the tutorial name screen's.
		string[] info = Info();
		int word_number = APEvent_Lobby_TutorialName.CheckName(m_input);
		if (word_number > 1)
		{
			APEvent_Lobby_TutorialName.DispError(info, word_number);
			return;
		}
		APEvent_Lobby_OtherNameModify.ChangeNickNameInfo(m_input.value, gameObject, info, delegate
		{
			LocationEntityBase<NameModify>.getInstance().state.callNonActive();
		});
	}
}
