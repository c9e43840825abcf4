/*
 * Child event whose backState override reports the LLState_Lobby_Other state type.
 */
using System;
using UnityEngine;

internal class APEvent_Lobby_OtherHint : APEvent_Lobby_ChildBase
{
    protected override Type backState()
    {
        return typeof(LLState_Lobby_Other);
    }
}
