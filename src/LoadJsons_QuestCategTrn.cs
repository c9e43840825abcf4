/*
 * Loader for QuestCategTrn records tied to the GetMapList API name; it returns an empty post
 * parameter set, copies each record's mapId into index, and empties the shared cache before the
 * base load runs.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class LoadJsons_QuestCategTrn : ILoadJsonUserNlib<JsonData_QuestCategTrn, QuestCategTrn>{

	public readonly string REMOVE_JSON_PARAMS = " gone ";

	public override string getMyApiName() {
		return ApiTarget.Name.GetMapList.ToString ();
	}

	protected override void setParamExtension(ref ISetting val){
		QuestCategTrn val2 = val as QuestCategTrn;
		// Opposite direction to QuestCategList, which derives mapId from index.
		val2.index = val2.mapId;
		val = (ISetting)val2;
		base.setParamExtension (ref val);
	}

	protected override Dictionary<string, object> getNlibPostParameter(){
		Dictionary<string, object> post_params = new Dictionary<string, object>();
		return post_params;
	}

	public override void OnLoad(){
		QuestCategTrn.cache.Clear();
		base.OnLoad();

	}
}

public class JsonData_QuestCategTrn : JsonData{}
