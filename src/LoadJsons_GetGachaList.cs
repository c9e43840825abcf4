/*
 * Gacha list loader that inherits all of its request and parsing behaviour from
 * LoadJsons_Gachasetting.
 */
using UnityEngine;

public class LoadJsons_GetGachaList : LoadJsons_Gachasetting
{
}
