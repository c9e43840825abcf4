/*
 * Display types valued from 0, with NONE first as 0.
 */
using System;
public enum DispType
{
	NONE,
	Bullet,
	Energy,
	Reinforce,
	Others,
	Melee,
	Repair,
	Shield,
	Range,
	MultiEnergy,
	Dash,
	MoveEnergy,
	SearchReinforce,
	MoveShield,
	Stealth,
	DashRam,
}
