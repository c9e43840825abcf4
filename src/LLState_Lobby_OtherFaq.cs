using UnityEngine;

/// <summary>
/// FAQ panel opened over the inquiry screen. It is added straight to the frame, shown as
/// soon as it is loaded, and closing it removes it.
/// </summary>
public class LLState_Lobby_OtherFaq : LLState_Lobby_Base<Lobby_OtherFaq>
{
	public LLState_Lobby_OtherFaq(object e) : base(e)
	{
	}

	public override void callNonActive()
	{
		LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
	}
}
