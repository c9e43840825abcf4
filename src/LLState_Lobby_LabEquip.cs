using UnityEngine;

/// <summary>
/// Parts equipment screen of the lab.
/// </summary>
public class LLState_Lobby_LabEquip : LLState_Lobby_Base<Lobby_LabEquip>
{
	public LLState_Lobby_LabEquip(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
