/*
 * Friend search page events; the back action returns to the friend menu state.
 */
using System;
using UnityEngine;

internal class APEvent_Lobby_FriendSearch : APEvent_Lobby_ChildBase
{

    public APEvent_Lobby_FriendSearch()
    {
    }

    protected override Type backState()
    {
        return typeof(LLState_Lobby_Friend);
    }
}
