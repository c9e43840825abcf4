/*
 * Closing this panel sets the Lobby_OtherFaq singleton's state to non-active.
 */
using UnityEngine;

public class APEvent_Lobby_OtherFaq : AttachPrefabEvent_Base
{
    private void Event_Select_Close()
    {
        LocationEntityBase<Lobby_OtherFaq>.getInstance().state.callNonActive();
    }
}
