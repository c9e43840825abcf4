/*
 * Present box handler whose back state is the lobby home state.
 */
using UnityEngine;

internal class APEvent_Lobby_PresentBox : APEvent_Lobby_ChildBase
{
	protected override System.Type backState()
	{
		return typeof(LLState_Lobby_Home);
	}
}
