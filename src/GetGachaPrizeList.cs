/*
 * Serializable shape of the gacha prize-list response. Each per-rarity prize entry lists inventory
 * ids with ratio and pickup values, and a separate array gives a ratio for each rarity.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GetGachaPrizeList : ISetting
{
	public PrizeInfo[]	prizeInfo;

	public RarityInfo[]	rarityInfo;
}

[System.Serializable]
public class PrizeInfo
{
	public int	rarity;

	public RatioInfo[]	ratioInfo;
}

[System.Serializable]
public class RatioInfo
{
	public int	inventoryId;

	public int	ratio;
	public int	pickup;
}

[System.Serializable]
public class RarityInfo
{
	public int	rarity;
	public	int	ratio;
}
