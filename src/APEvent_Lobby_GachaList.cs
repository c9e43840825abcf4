/*
 * Gacha list event handler with no members, taking all behaviour from APEvent_Lobby_ChildBase.
 */
using UnityEngine;
public class APEvent_Lobby_GachaList : APEvent_Lobby_ChildBase
{
}
