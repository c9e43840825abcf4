/*
 * Resolves per-character sound settings (a BGM name and detail) for a monster or for the current
 * quest's starting deck. The static entry points check the loader singleton and their inputs,
 * logging and returning null on failure. They then delegate to the instance lookups, which key
 * GetAll's dictionary either by the monster's master index or by each deck entry's inventoryId.
 */
using System;
using System.Linq;
using UnityEngine;
using LitJson;


public class LoadJsons_CharacterSound : ILoadJsonUserDefault<CharacterSound>
{
	public static CharacterSound GetCharacterSound(MonsterJoin mj)
	{
		if (!ILoadJsonUserDefault<CharacterSound>.GetInstance())
		{
			Debug.LogError("LoadJsons_CharacterSound Instance...");
			return null;
		}

		if (mj != null)
		{
			return ((ILoadJsonUserDefault<CharacterSound>.GetInstance() as LoadJsons_CharacterSound)._GetCharacterSound(mj));
		}
		else
		{
			Debug.LogError("missing Quest Instance...");
			return null;
		}
	}

	public static CharacterSound GetCharacterSoundFromStartQuest()
	{
		if (!ILoadJsonUserDefault<CharacterSound>.GetInstance())
		{
			Debug.LogError("LoadJsons_CharacterSound Instance...");
			return null;
		}
		if(LocationEntityBase<Quest>.getInstance() && LocationEntityBase<Quest>.getInstance().questtelegram != null &&
		   LocationEntityBase<Quest>.getInstance().questtelegram.QuestStartResultData != null && 
		   LocationEntityBase<Quest>.getInstance().questtelegram.QuestStartResultData.deckData != null)
		{
			return ((ILoadJsonUserDefault<CharacterSound>.GetInstance() as LoadJsons_CharacterSound)._GetCharacterSound(LocationEntityBase<Quest>.getInstance().questtelegram.QuestStartResultData.deckData));
		}
		else
		{
			Debug.LogError("missing Quest Instance...");
			return null;
		}
	}

	public CharacterSound _GetCharacterSound(MonsterJoin mj)
	{
		var charactersounds = GetAll();
		CharacterSound info = null, ret_info = null;

		if (mj == null || mj.mst == null)
		{
			return null;
		}

		// The key is the master index as a string; an unknown index gives null.
		info = charactersounds.ContainsKey(mj.mst.index.ToString()) ? charactersounds[mj.mst.index.ToString()] : null;

		ret_info = info;

		if (info != null)
		{
			return ret_info;
		}
		else {
			return null;
		}
	}

	public CharacterSound _GetCharacterSound(TrnMonster[] deckData)
	{
		var charactersounds = GetAll();
		CharacterSound info = null;
		int count = 0;
		
		// Any stops at the first deck entry whose inventoryId has a key, but the third entry
		// (count 3) is always treated as no match. Example: if only the third and fourth entries
		// have keys, the fourth entry's sound is returned.
		if (deckData.Any((c) => {

			count++;
			info = !charactersounds.ContainsKey(c.inventoryId.ToString()) || count == 3 ? null : charactersounds[c.inventoryId.ToString()];
			return info != null;
		}))
		{
			return info;
		}
		else {
			return null;
		}
	}
}

[Serializable]
public class CharacterSound : ISetting
{
	public string bgm;
	public string detail;

	public string InventoryId { get { return index; } }
}
