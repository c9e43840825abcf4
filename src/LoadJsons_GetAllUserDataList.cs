using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 全ユーザーデータ一覧取得: all the player's own tables in one reply. Each part of the row (an array
/// of rows with their index) fills the user loader of that table on this object.
/// </summary>
public class LoadJsons_GetAllUserDataList : ILoadJsonUserNlib<JsonData_AllUserDataList, AllUserDataList>
{
	/// <summary>
	/// Reply key of each part, and the loader it fills.
	/// </summary>
	public static readonly Dictionary<string, Type> UserDataLoaders = new Dictionary<string, Type>() {
		{ "inventory", typeof(LoadJsons_TrnMonster) },
		{ "equipment", typeof(LoadJsons_GetEquipList) },
		{ "item", typeof(LoadJsons_GetItemUserData) },
		{ "evolutionMaterial", typeof(LoadJsons_GetEvolutionMaterialUserData) },
		{ "subPilot", typeof(ILoadJsonUserDefault<SubPilotUserData>) },
		{ "largeInventory", typeof(ILoadJsonUserDefault<LargeTelmerioUserData>) },
		{ "skin", typeof(ILoadJsonUserDefault<TelmerioSkinUserData>) },
		{ "stamp", typeof(LoadJsons_TrnStamp) },
		{ "itemBox", typeof(ILoadJsonUserDefault<ItemBoxData>) },
		{ "title", typeof(ILoadJsonUserDefault<userTitleList>) },
	};

	public override string getMyApiName() { return ApiTarget.Name.GetAllUserDataList.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		return new Dictionary<string, object>();
	}

	protected override void setParamExtensionParseBefore(ref JsonData val)
	{
		foreach (var part in UserDataLoaders)
		{
			if (!val.IsObject || !val.ContainsKey(part.Key))
			{
				continue;
			}
			var loader = gameObject.GetComponent(part.Value) as ILoadStreamUser;
			if (loader == null) loader = gameObject.AddComponent(part.Value) as ILoadStreamUser;
			part.Value.GetMethod("AddJsonData", new Type[] { typeof(JsonData), typeof(string) }).Invoke(loader, new object[] { val, part.Key });
			loader.setLoaded(true);
		}
		// The owned units are joined with their masters again from the rows just read.
		MonsterManager.ResetHavingCache();
	}
}
