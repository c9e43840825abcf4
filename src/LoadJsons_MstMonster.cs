/*
 * Loads monster master records and looks them up by inventory id, logging any id that is missing.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

public class LoadJsons_MstMonster : ILoadJsonUserDefault<MstMonster>
{

	/// <summary>
	/// Inventoryidから機体情報を取得。(機体情報のリストのキーがInventoryidなため、面倒でもこんな形で対応する)
	/// </summary>
	/// <param name="index">Index.</param>
	public override MstMonster Get(string index)
	{
		if (data.ContainsKey(index))
			return base.Get(index);
		
		Debug.LogError("Missing MstMonster! InventoryId : {0}", index);
		// A missing id falls back to the first entry of GetAll(); an empty table makes First()
		// throw.
		return GetAll().First().Value;
	}

	public override void Load()
	{
		base.Load();
	}
}
