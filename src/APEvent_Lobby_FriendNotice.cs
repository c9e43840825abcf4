/*
 * Friend notice page events; the back action returns to the friend menu state.
 */
using System;
using UnityEngine;

internal class APEvent_Lobby_FriendNotice : APEvent_Lobby_ChildBase
{

    public APEvent_Lobby_FriendNotice()
    {
    }

    protected override Type backState()
    {
        return typeof(LLState_Lobby_Friend);
    }
}
