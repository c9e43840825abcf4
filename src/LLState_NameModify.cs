using UnityEngine;

/// <summary>
/// Name entry shown at login while the account has no name yet. Closing it goes on with the login
/// check it was given.
/// </summary>
public class LLState_NameModify : LLState_Base<NameModify>
{
	public LLState_LoginCheck next;

	public LLState_NameModify(LLState_LoginCheck next)
	{
		this.next = next;
	}

	public override void callNonActive()
	{
		LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
		BackGroundFrame.next_state = next;
	}
}
