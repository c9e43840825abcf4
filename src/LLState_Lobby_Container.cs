using UnityEngine;

/// <summary>
/// Container tab of the lobby.
/// </summary>
public class LLState_Lobby_Container : LLState_Lobby_Base<Lobby_Container>
{
	public LLState_Lobby_Container(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
