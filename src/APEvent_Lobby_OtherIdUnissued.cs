using System;
using UnityEngine;

/// <summary>
/// Takeover ID issue screen: its issue button has an ID issued (APEvent_Lobby_Other.SaveIdIssue_Save),
/// then the issued screen shows it.
/// </summary>
internal class APEvent_Lobby_OtherIdUnissued : APEvent_Lobby_ChildBase
{
	protected override Type backState()
	{
		return typeof(LLState_Lobby_Other);
	}

	private void Event_Select_Issue()
	{
		APEvent_Lobby_Other.SaveIdIssue_Save(() => { changeState(typeof(LLState_Lobby_OtherIdIssued)); });
	}
}
