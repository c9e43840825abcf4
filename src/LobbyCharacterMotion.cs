/*
 * Specializes MotionController for LobbyCharacterController without adding members of its own.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class LobbyCharacterMotion : MotionController<LobbyCharacterController>
{
	public LobbyCharacterMotion()
	{
	}
}
