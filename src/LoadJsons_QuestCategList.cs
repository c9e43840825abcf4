/*
 * Loader that sets QuestCategList.mapId from its type before running the base parameter extension.
 */
using UnityEngine;

public class LoadJsons_QuestCategList : ILoadJsonUserDefault<QuestCategList>{
	protected override void setParamExtension(ref ISetting val){
		QuestCategList val2 = val as QuestCategList;
		// Type 0 copies index, so index "3" gives mapId "3"; any other type gets "0".
		if (val2.type == 0) {
			val2.mapId = val2.index;
		} else {
			val2.mapId = "0";
		}
		base.setParamExtension (ref val);
	}
}
