/*
 * Invite page lobby view with no members beyond Lobby_Basic.
 */
using UnityEngine;

public class Lobby_FriendInvite : Lobby_Basic<Lobby_FriendInvite>
{
}
