/*
 * Declares an empty serializable class implementing ISetting, with no members of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class EvolveInventoryResult : ISetting
{
}
