using UnityEngine;

/// <summary>
/// Step between the login and the lobby. Once loaded it moves on to the lobby, opening there the
/// state (and running the callback) that LLState_LoginWorkFlow was given.
/// </summary>
public class LoginWorkFlow : LocationDefault<LoginWorkFlow>
{
	/// <summary>
	/// Debug switch from the debug menu: the post-login notices count as not yet seen.
	/// </summary>
	public static bool IsAlreadyCheckSkip;

	public override void AutoComponentPostAction()
	{
		OnLoaded += () => {
			LLState_LoginWorkFlow flow = state as LLState_LoginWorkFlow;
			BackGroundFrame.next_state = flow != null
				? new LLState_Lobby(flow.ToState, flow.ToCallbacl)
				: new LLState_Lobby();
		};
		base.AutoComponentPostAction();
	}
}
