/*
 * Builds a found user's profile from search JSON. inventoryLeader is set only when the field
 * exists and is a JSON object; otherwise it keeps its base value.
 */
using System;
using UnityEngine;
using LitJson;

public class JsonData_FindFriendData : JsonData{

}

[Serializable]
public class FindFriendData : UserProfileBase
{
	public FindFriendData(JsonData v){
		gameuserId = (string)v["gameuserId"];
		nickname = (string)v["nickname"];
		level = (int)v["level"];
		lastLoginDate = new MyDateTime(v["lastLoginDate"]);
		if (v["inventoryLeader"] != null && v["inventoryLeader"].IsObject)
		{
			inventoryLeader = new TrnMonster((JsonData)v["inventoryLeader"]);
		}
	}
}
