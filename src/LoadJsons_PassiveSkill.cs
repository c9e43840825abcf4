/*
 * Declares the loader and the row type for passive skills, which hold a name, an image, a
 * description and an enchant id, plus a getter that finds a skill by its id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class LoadJsons_PassiveSkill : ILoadJsonUserDefault<PassiveSkill>
{
	#region API
	#endregion
}

/// <summary>
/// 表示定義用の情報
/// </summary>
[System.Serializable]
public class PassiveSkill : ISetting
{
	public string name { get; set; }
	public string img { get; set; }
	public string description { get; set; }
	public string enchant_id { get; set; }	// master.JSON:enchant_commonからのID参照
}

/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class PassiveSkillGetter : ISettingGetter<PassiveSkill>
{
	#region キャッシュアクセッサ
	public static PassiveSkill GetPassiveSkillData(string _skillid)
	{
		Dictionary<string, PassiveSkill> items = GetAll();
		if (items != null && items.ContainsKey(_skillid))
		{
			// Returns null when the table is missing or has no row for the id, so callers must
			// check the result before using it.
			return items[_skillid];
		}
		return null;
	}
	#endregion
}
