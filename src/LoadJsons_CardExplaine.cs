/*
 * Loads card explanation settings and looks up explanation text by master ID, returning an empty
 * string when the ID has no entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class LoadJsons_CardExplaine : ILoadJsonUserDefault<CardExplaine>
{
	protected override void setParamExtension(ref ISetting val)
	{
		base.setParamExtension(ref val);
	}
}

[System.Serializable]
public class CardExplaine : ISetting
{
	public string message { get; set; }

}

public class CardExplaineGetter : ISettingGetter<CardExplaine>
{
	/// <summary>
	/// 装備図鑑用説明文取得
	/// </summary>
	/// <param name="mst_id">図鑑ID</param>
	/// <returns>説明文</returns>
	public static string GetCardExplaine(string mst_id)
	{
		// GetAll returns the loaded settings keyed by ID; a missing key yields string.Empty rather
		// than null.
		Dictionary<string, CardExplaine> CardExplaine = CardExplaineGetter.GetAll();

		if (CardExplaine.ContainsKey(mst_id) == true)
		{
			return CardExplaine[mst_id].message;
		}

		return string.Empty;
	}
}
