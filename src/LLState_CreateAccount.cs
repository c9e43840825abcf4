using UnityEngine;

/// <summary>
/// Creates a new account after the agreement: the create-account request runs on the background
/// frame, and once the server has made the account the login is checked again with it, as after
/// the title tap.
/// </summary>
public class LLState_CreateAccount : LLState_Base<CreateAccount>
{
	/// <summary>
	/// Set when the account is created again to mend it; the request then skips the
	/// confirmation (skip=1).
	/// </summary>
	public static bool isFixCreate;

	public LLState_CreateAccount()
	{
		callback += () => {
			LocationEntityBase<BackGroundFrame>.getInstance().gameObject.AddComponent<LoadJsons_CreateAccount>();
		};
	}

	/// <summary>
	/// Called by the request when the account has been made.
	/// </summary>
	public static void OnConnected(LoadJsons_CreateAccount loader)
	{
		isFixCreate = false;
		// The new account is kept (saved) for the login check that follows, which is the title
		// tap's own, so a new account gets the tutorial steps too.
		Account.Activate(Account.createTmp);
		APEvent_BootFrame.Event_The_Touch_Screen_Static();
	}
}
