/*
 * Builds one category, item ID and count record from the first element of a JSON array.
 */
using UnityEngine;
using LitJson;
using System;
// 招待したフレンドのデータを入れるクラス
[System.Serializable]
public class InviteUserData
{
	// カテゴリ
	public int category{ get; set;}
	// アイテムのID
	public int itemId{ get; set;}
	// アイテム数
	public int count{ get; set;}

	public InviteUserData( JsonData v)
	{
		// Only element 0 is read; later elements of v are ignored.
		JsonData temp = v [0];
		category = (int)temp ["category"];
		itemId   = (int)temp ["itemId"];
		count    = (int)temp ["count"];
	}
}
