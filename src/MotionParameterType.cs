/*
 * Serializable parameter types, Trigger as 0 and Bool as 1.
 */
using System;

[System.Serializable]
public enum MotionParameterType
{
	Trigger,
	Bool,
}
