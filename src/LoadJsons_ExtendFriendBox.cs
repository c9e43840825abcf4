/*
 * Loader for the friend box extension API. It posts an empty parameter set, uses
 * JsonData_ExtendFriendBox as both its JSON type and result type, and leaves setParamExtension to
 * the base.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class LoadJsons_ExtendFriendBox : ILoadJsonUserNlib<JsonData_ExtendFriendBox, JsonData_ExtendFriendBox>
{
	public int gacha_id = 1;

	public override string getMyApiName()
	{
		return ApiTarget.Name.ExtendFriendBox.ToString();
	}
	protected override void setParamExtension(ref ISetting val)
	{
		base.setParamExtension(ref val);
	}
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object>  prms = new  Dictionary<string, object>();

		return prms;
	}
}

public class JsonData_ExtendFriendBox : JsonData{

}
[Serializable]
public class ExtendFriendBox : ISetting
{
}
