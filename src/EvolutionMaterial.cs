/*
 * Serializable MstItem record that also carries a quest_info string.
 */
using UnityEngine;
using System;


[Serializable]
public class EvolutionMaterial : MstItem
{
	public string quest_info;
}
