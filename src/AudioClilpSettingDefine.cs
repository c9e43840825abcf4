/*
 * Defines the audio setting record that is loaded from JSON, together with its voice-call and
 * sound-effect enums. It also holds static helpers: one forwards a voice play call by its numeric
 * id, and the others stop sound effects through AudioManager2. AudioClilpSettingDefine keeps a
 * list of voice calls and reports whether a given call is in that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AudioClipsetting : ISetting
{
	public	string	name;
	public	string	assetbundle;
	public	string	type;
	public	string	character;

	public enum BattleChainStep
	{
		normal = 5,
		meny = 7,
		max = 10
	}
	
	//AudioClilpVoice
	public enum Call
	{
		none,
		battle_start,
		coopration,
		change_player,
		hit_wall,
		sling_voice,
		hit_impact,
		chain_voice,
		meny_chain_voice,
		max_chain_voice,
		break_boss,
		on_damage,
		on_death,
		on_skill,
		on_special_skill,
		on_finishmove,
		game_clear,
		challenge_clear,
		game_over,
		nextwave,
		on_comboskill = 20
	}
	
	public	enum	CallSE
	{
		se_Combo1,
		se_Combo2,
		se_Combo3,
		se_Cure,
		se_SkillStart,
		se_Hit1,
		se_FinishAttack,
		se_Flick,
		se_Shot,
		se_Continue,
		se_PowerUp,
		se_PowerDown,
		se_SkillChargeMax,
		se_Warning,
		se_StageStart,
		se_Accept,
		se_Cancel,
		se_Window,
		se_SkillSlash,
		se_GashaResult1,
		se_GashaResult2,
		se_ItemGet,
		se_SkillElec,
		se_StageClear,
		se_LevelUp,
		se_LogInBonus,
		se_LogInStamp,
		se_MixEvo,
		se_MixExp1,
		se_MixExp2,
		se_MixLevelUp,
		se_MixSuccess,
		se_WaveStart,
		se_SpeedUp,
		se_SkillIce
	}
	
	private static Dictionary<Call, int> no_voice_parcents = new Dictionary<Call, int>() {
		{Call.change_player,50}
	};

	public static void play(Call keyname, MstMonster character_setting, GameObject target)
	{
		// The enum is cast to its underlying number, so Call.hit_wall forwards id 4. on_comboskill
		// is pinned to 20, which is the value it would get anyway after nextwave at 19.
		play((int)keyname, character_setting, target);
	}

	public static void play(int id , MstMonster character_setting , GameObject target)
	{
	}
	
	public static void stopSeLoop()
	{
		// Returns quietly when no AudioManager2 instance exists, so this can be called before any
		// audio manager is present.
		if(AudioManager2.Instance == null)
		{
			return;
		}

		AudioManager2.Instance.StopSELoop();
	}

	public static void stopSe()
	{
		// Uses the same guard as stopSeLoop before stopping sound effects.
		if(AudioManager2.Instance == null)
		{
			return;
		}

		AudioManager2.Instance.StopSE();
	}
}

[Serializable]
public class AudioClilpSettingDefine
{
	public	List< AudioClipsetting.Call > se_entry;

	public	bool	Contains( AudioClipsetting.Call keyname ){
		// A null list counts as not containing the key. Otherwise a linear scan compares each
		// entry, and the first match returns true.
		if(this.se_entry == null)return	false;
		foreach(var _key in se_entry)
		{
			if(_key == keyname)return	true;
		}
		return	false;
	}
}
