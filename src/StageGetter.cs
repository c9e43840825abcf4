/*
 * Loads one stage setting by string index through the inherited table lookup and exposes its
 * fields read-only.
 */
using UnityEngine;
using LitJson;

public class StageGetter : ISettingGetter<Stagesetting>{
	Stagesetting _data;
	public StageGetter(string index){
		// Fetched once here, then read by every property.
		_data = table (index);
	}
	public string index{
		get{
			return _data.index;
		}
	}
	public string name {
		get{
			return _data.name;
		}
	}
	public int max_turn{
		get{
			return _data.max_turn;
		}
	}
}
