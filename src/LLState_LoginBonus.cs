using UnityEngine;

/// <summary>
/// Opens the daily login bonus sheet from the other menu.
/// </summary>
public class LLState_LoginBonus : LLState_Lobby_Base<LoginBonus>
{
	public LLState_LoginBonus(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
