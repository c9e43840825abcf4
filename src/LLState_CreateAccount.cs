using UnityEngine;

/// <summary>
/// Creates a new account after the agreement: the create-account request runs on the background
/// frame, and once the server has made the account the login is checked again with it.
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
		BackGroundFrame.next_state = new LLState_LoginCheck();
	}
}
