/*
 * Holds the tip types that DialogTipsController checks when filtering tips; three are listed by
 * default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class TipsSetting{
	public List<TipsData.typeCode> notuse_key_at_all
		= new List<TipsData.typeCode>(){ TipsData.typeCode.tutorial,TipsData.typeCode.battle_win,TipsData.typeCode.battle_lose };
}
