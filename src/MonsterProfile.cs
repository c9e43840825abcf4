/*
 * Serializable setting record pairing a profile_id with a message string.
 */
using UnityEngine;
using System;


[Serializable]
public class MonsterProfile : ISetting
{
	public string profile_id;
	public string message;
}
