/*
 * Friend notice lobby view with no members beyond Lobby_Basic.
 */
using UnityEngine;

public class Lobby_FriendNotice : Lobby_Basic<Lobby_FriendNotice>
{
}
