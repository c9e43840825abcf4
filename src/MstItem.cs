/*
 * Loads master item rows and offers two lookups by id. LoadJsons_MstItem.Get logs an error and
 * returns null for a missing key, while MstItemGetter.GetItemInfo returns null quietly for an
 * empty id or an unknown key. Each row keeps its point, name, category, caption, image, param and
 * limit time as plain values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class LoadJsons_MstItem : ILoadJsonUserDefault<MstItem>
{
	#region API
	#endregion
	#region JsonDataの取得
	public override MstItem Get(string index)
	{
		if (data.ContainsKey(index))
		{
			return data[index];
		}
		Debug.LogError("Missing MstItem! index : {0}", index);
		return null;
	}
	#endregion
}

/// <summary>
/// 表示定義用の情報
/// </summary>
[System.Serializable]
public class MstItem : ISetting
{
	public int point;
	public string name;
	public string category;
	public string caption;
	public string img;
	public string param;
	public string limitTime;
}


/// <summary>
/// 本情報のキャッシュJsonData化
/// </summary>
public class MstItemGetter : ISettingGetter<MstItem>
{
	#region キャッシュアクセッサ
	/// <summary>
	/// アイテムIDからアイテムの情報を取得
	/// </summary>
	/// <param name="_itemid"></param>
	/// <returns></returns>
	public static MstItem GetItemInfo(string _itemid)
	{
		// An empty id returns null before the table is read.
		if (_itemid.IsNullOrEmpty())
		{
			return null;
		}

		Dictionary<string, MstItem> items = GetAll();
		if (items != null && items.ContainsKey(_itemid))
		{
			return items[_itemid];
		}
		return null;
	}
	#endregion
}
