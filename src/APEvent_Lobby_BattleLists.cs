/*
 * Confirming a list pick moves to the battle setting state and hides the footer.
 */
using UnityEngine;

internal class APEvent_Lobby_BattleLists : APEvent_Lobby_ChildBase
{
	protected void Event_Select_Ok()
	{
		changeState(typeof(LLState_Lobby_BattleSetting));
		SystemBase<LobbyFooterController>.Instance.ChangeParametor("OUT");
	}
}
