using UnityEngine;

/// <summary>
/// Attachment screen of the lab.
/// </summary>
public class LLState_Lobby_LabTelmerioAttachment : LLState_Lobby_Base<Lobby_LabTelmerioAttachment>
{
	public LLState_Lobby_LabTelmerioAttachment(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
