/*
 * Serializable callback-action kinds, valued from 0 in the order declared.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum CallbackActionKind
{
	Sound,
	Effect,
	SendMessage,
	Motion,
}
