/*
 * Invite page events. Back returns to the friend menu. The tweet handler formats an invite text
 * with the owner's user ID as its parameter, stores it on the Lobby_Friend singleton, and only
 * then opens the Twitter state.
 */
using System;
using UnityEngine;

internal class APEvent_Lobby_FriendInvite : APEvent_Lobby_ChildBase
{

    public APEvent_Lobby_FriendInvite()
    {
    }


    protected override Type backState()
    {
        return typeof(LLState_Lobby_Friend);
    }

    public void Event_Tweet_process()
    {

        var prms = new object[] { ParameterUserProfile.OwnerProfile.userUidD12 };
        LocationEntityBase<Lobby_Friend>.getInstance().twitter_message = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, "APEvent_Lobby_FriendInvite.Event_Tweet_process", prms);
        APEvent_Lobby_ChildBase.changeState(typeof(LLState_Lobby_OtherTwitter), true);
    }
}
