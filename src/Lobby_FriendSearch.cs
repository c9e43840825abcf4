/*
 * Friend search lobby view with no members beyond Lobby_Basic.
 */
using UnityEngine;

public class Lobby_FriendSearch : Lobby_Basic<Lobby_FriendSearch>
{
}
