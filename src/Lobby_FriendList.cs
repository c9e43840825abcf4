/*
 * Friend list lobby view with no members beyond Lobby_Basic.
 */
using UnityEngine;

public class Lobby_FriendList : Lobby_Basic<Lobby_FriendList>
{
}
