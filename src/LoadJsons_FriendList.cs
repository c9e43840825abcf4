/*
 * Parses a friend list response. friendNum is read first, and the friendList array is read only
 * when friendNum is positive, adding one FriendData per array element, so a zero count leaves the
 * list empty.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class JsonData_FriendList : JsonData{

}

public class GetFriendList{
	public int friendNum{get;set;}
	public List<FriendData> friendList;
	public GetFriendList(JsonData v){
		
		friendNum = (int)v["friendNum"];
		friendList = new List<FriendData>();

		if(0 < friendNum){
			JsonData friendList_J = v["friendList"];
			for(int i = 0; i < friendList_J.Count; i++){
				friendList.Add(new FriendData(friendList_J[i]));
			}
		}
	}

}
