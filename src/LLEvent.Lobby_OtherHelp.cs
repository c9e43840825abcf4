/*
 * Closing this panel sets the Lobby_OtherHelp singleton's state to non-active.
 */
using UnityEngine;

public class APEvent_Lobby_OtherHelp : AttachPrefabEvent_Base
{
    private void Event_Select_Close()
    {
        LocationEntityBase<Lobby_OtherHelp>.getInstance().state.callNonActive();
    }
}
