using UnityEngine;

/// <summary>
/// Present box screen, opened from home.
/// </summary>
public class LLState_Lobby_PresentBox : LLState_Lobby_Base<Lobby_PresentBox>
{
	public bool requestList = false;

	public LLState_Lobby_PresentBox(bool startup_setactive = false) : base(startup_setactive)
	{
	}

	/// <summary>
	/// Raised on every activation so the present box fetches its list again.
	/// </summary>
	public override void callActive(){
		requestList = true;
		base.callActive();
	}
}
