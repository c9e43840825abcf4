/*
 * Declares a lobby location that adds nothing to Lobby_Basic's behaviour.
 */
using UnityEngine;

public class Lobby_TutorialName : Lobby_Basic < Lobby_TutorialName >
{
}
