/*
 * Opens the matching room location with no extra setup.
 */
using UnityEngine;

public class LLState_MatchingRoom : LLState_Base<MatchingRoomLocation>
{
	public LLState_MatchingRoom(){
    }
}
