using UnityEngine;

/// <summary>
/// Level up screen of the lab.
/// </summary>
public class LLState_Lobby_LabTelmerioLevelUp : LLState_Lobby_Base<Lobby_LabTelmerioLevelUp>
{
	public LLState_Lobby_LabTelmerioLevelUp(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
