using UnityEngine;

/// <summary>
/// Upgrade screen of the lab.
/// </summary>
public class LLState_Lobby_LabTelmerioUpgrade : LLState_Lobby_Base<Lobby_LabTelmerioUpgrade>
{
	public LLState_Lobby_LabTelmerioUpgrade(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
