/*
 * Lobby friend menu event handler; its back state is lobby home.
 */
using UnityEngine;

internal class APEvent_Lobby_FriendMenu : APEvent_Lobby_ChildBase
{
	protected override System.Type backState()
	{
		return typeof(LLState_Lobby_Home);
	}
}
