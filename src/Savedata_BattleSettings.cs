/*
 * Saved battle options, auto play and fast speed, both off by default; Clone returns a shallow
 * copy.
 */
using System;
using UnityEngine;

[Serializable]
public class Savedata_BattleSettings : ISavedata
{
	public bool	battle_auto_play;
	public bool	battle_speed_fast;
	
	public Savedata_BattleSettings()
	{
		battle_auto_play = false;
		battle_speed_fast = false;
	}
	
	public Savedata_BattleSettings Clone()
	{
		return ((Savedata_BattleSettings)this.MemberwiseClone());
	}
}
