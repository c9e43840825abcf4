/*
 * Friend list page events; the back target is the friend menu state.
 */
using System;
using UnityEngine;

internal class APEvent_Lobby_FriendList : APEvent_Lobby_ChildBase
{

    public APEvent_Lobby_FriendList()
    {
    }

    protected override Type backState()
    {
        return typeof(LLState_Lobby_Friend);
    }
}
