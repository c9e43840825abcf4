/*
 * Serializable record for one gacha setting entry. It holds the id, name, type, cost, item, group
 * and container fields, per-rarity counts for rarities one to five, and a rare-point minimum and
 * maximum. LoadJsons_Gachasetting appends these records to its list as each entry is parsed.
 */
using System;
using UnityEngine;

[Serializable]
public class GachaSettingData : ISetting
{
	public int gachaId { get; set; }

	public string name { get; set; }

	public int type { get; set; }

	public int cost { get; set; }

	public int itemId { get; set; }

	public int groupId { get; set; }

	public int dischargeNumber { get; set; }

	public string description { get; set; }

	public int unlockNeedTime { get; set; }

	public int countRare1 { get; set; }

	public int countRare2 { get; set; }

	public int countRare3 { get; set; }

	public int countRare4 { get; set; }

	public int countRare5 { get; set; }

	public int rarePointMin { get; set; }

	public int rarePointMax { get; set; }

	public int containerType { get; set; }

	public bool isIncludeParts { get; set; }

	public bool isIncludeMaterial { get; set; }

	public int enclosureId { get; set; }

	public bool isDailyLimit { get; set; }
}
