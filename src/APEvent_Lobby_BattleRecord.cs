/*
 * Lobby event handler whose back state is the lobby home state.
 */
using UnityEngine;

internal class APEvent_Lobby_BattleRecord : APEvent_Lobby_ChildBase
{
	protected override System.Type backState()
	{
		return typeof(LLState_Lobby_Home);
	}
}
