/*
 * Serializable quest key made of map, part and quest ids, each defaulting to "0".
 */
using UnityEngine;
using System;


[Serializable]
public class QuestInfo : ISetting
{
	public string mapId = "0";
	public string partId = "0";
	public string questId = "0";

	public override string ToString()
	{
		// With the default ids this prints "quest:0-0-0" followed by the inherited index.
		return string.Format( "quest:{0}-{1}-{2} (index:{3})" , mapId,partId,questId, index );
	}
}
