/*
 * Empty JSON data and setting types for game settings, adding no members.
 */
using UnityEngine;
using System;
using LitJson;

public class JsonData_GameSetting : JsonData
{
}

[Serializable]
public class GameSetting : ISetting
{
}
