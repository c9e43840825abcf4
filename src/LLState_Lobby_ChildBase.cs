using UnityEngine;

/// <summary>
/// Base of a sub-screen inside a lobby tab. A shown sub-screen that sets parentState goes back to
/// that state on the back button; otherwise the lobby's own back handling decides.
/// </summary>
public abstract class LLState_Lobby_ChildBase<T> : LLState_Lobby_Base<T> where T : LocationEntityBase<T>
{
	public LLState_Lobby_ChildBase(bool startup_setactive = false) : base(startup_setactive)
	{
	}

	public override void OnBackButton()
	{
		if (parentState != null && isActive())
		{
			APEvent_Lobby_ChildBase.changeState(parentState, true);
		}
	}
}
