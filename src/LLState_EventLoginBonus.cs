using UnityEngine;

/// <summary>
/// Opens the event login bonus sheet from the other menu.
/// </summary>
public class LLState_EventLoginBonus : LLState_Lobby_Base<EventLoginBonus>
{
	public LLState_EventLoginBonus(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
