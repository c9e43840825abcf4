using UnityEngine;

/// <summary>
/// Help panel opened over the other menu. It is added straight to the frame, shown as
/// soon as it is loaded, and closing it removes it.
/// </summary>
public class LLState_Lobby_OtherHelp : LLState_Lobby_Base<Lobby_OtherHelp>
{
	public LLState_Lobby_OtherHelp() : base(null)
	{
	}

	public override void callNonActive()
	{
		LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
	}
}
