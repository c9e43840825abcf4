/*
 * Keeps named groups of string values in a singleton MonoBehaviour and saves them through the save
 * instance. Group keys can come from CreateIndex as GUID strings. Awake sets the instance and
 * loads saved data. The static methods do nothing (Set logs an error) while no instance exists.
 * For saving, the nested dictionaries are turned into arrays of SaveData_SequenceHundle_MathValue,
 * and loading rebuilds them. CheckItemFilterSkip compares one stored value with a constant written
 * in a filter expression.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;


public class SequenceMathResult : MonoBehaviour {

	public Dictionary<string, Dictionary<string, string>> mathdata = new Dictionary<string, Dictionary<string, string>>();
	public static SequenceMathResult instance;
	
	public SaveData_SequenceHundle_MathValue save;

	void Awake()
	{
		instance = this;
		ReadSavedata();
	}
	void Destroy()
	{
		instance = null;
	}

	// Load
	public static void ReadSavedata()
	{
		if (instance){
			var save = LoaderSetting_Method.getSaveInstance().Read<SaveData_SequenceHundle_MathValue>();
			instance.save = save;
			// When nothing is saved, mathdata keeps its current contents.
			if(save == null || save.data == null) { return; }
			
			// ToDictionary throws if the saved arrays hold a duplicate key at either level.
			instance.mathdata = save.data.ToDictionary(c=>c.Key,c=>c.Value.ToDictionary(cc=>cc.Key, cc=>cc.Value));
		}
	}
	// Save
	public static void StoreSavedata(){
		if (instance){
			instance.save = new SaveData_SequenceHundle_MathValue();
			(instance).save.data = instance.mathdata.Select(a=> new SaveData_SequenceHundle_MathValue.KeyValueList { 
				Key = a.Key,
				Value = a.Value.Select(c=> new SaveData_SequenceHundle_MathValue.KeyValue {
					Key = c.Key,
					Value = c.Value
				}).ToArray()
			}).ToArray();
			
			LoaderSetting_Method.getSaveInstance().Store<SaveData_SequenceHundle_MathValue>(instance.save);
		}
	}
	public static void DeleteSavedata()
	{
		LoaderSetting_Method.getSaveInstance().Delete<SaveData_SequenceHundle_MathValue>();
		if (instance){
			instance.save = null;
			instance.mathdata.Clear();
		}
	}


	public static string CreateIndex(){
		return Guid.NewGuid().ToString();
	}


	/// <summary>
	/// Returns the live inner dictionary, creating it if needed, so anything written to it goes
	/// straight into mathdata. Without an instance the returned dictionary is detached, and writes
	/// to it are lost.
	/// </summary>
	public static Dictionary<string, string> Set(string gui){
		if (instance) {
			if (!instance.mathdata.ContainsKey(gui)){
				instance.mathdata.Add(gui, new Dictionary<string, string>());
			}
			return instance.mathdata[gui];
		} else {
			Debug.LogError("SequenceMathResult error @ instance null");
			return new Dictionary<string, string>();
		}

	}
	public static void Reset(string k){
		if (instance && instance.mathdata.ContainsKey(k)){
			instance.mathdata.Remove(k);
		}
	}
	public static bool CheckItemFilterSkip(string k, string filter){
		if (string.IsNullOrEmpty(filter)){
			return false;
		}
		if (!instance){
			return false;
		}
		return instance._CheckItemFilterSkip(k, filter);
	}
	

	/// <summary>
	/// Parses the filter character by character. Spaces are dropped. Characters from "&gt;&lt;=!"
	/// build the operator, characters before the first operator build the field name, and
	/// characters after it build the value. For example, "score &gt;= 10" gives field "score",
	/// operator "&gt;=" and value "10". A missing group or field returns false.
	/// </summary>
	public bool _CheckItemFilterSkip(string k, string filter){
		filterstep step = filterstep.field;
		List<string> temp = new List<string>(){ string.Empty, string.Empty, string.Empty};
		string re = "><=!";
		foreach(char a in filter){
			if (a == ' '){ continue; }
			if (re.Contains(a)){
				temp[1] += a;
				step = filterstep.controll;
			} else if (step == filterstep.field){
				temp[0] += a;
			} else {
				temp[2] += a;
			}
		}

		if (!instance.mathdata.ContainsKey(k) || !instance.mathdata[k].ContainsKey(temp[0])){
			return false;
		}
		// float.Parse throws if the stored value or the constant is not a number.
		float valueA = float.Parse(instance.mathdata[k][temp[0]]);
		float valueB = float.Parse(temp[2]);

		// "=>" and "=<" are accepted as aliases. Any other operator text, such as a single "=",
		// returns false.
		switch (temp[1]) {
		case "==": // same;
			return valueA == valueB;
		case "!=": // same not;
			return !(valueA == valueB);
		case ">":
			return valueA > valueB;  
		case ">=":
		case "=>":
			return valueA >= valueB;
		case "<": // 左辞が右辞より小さい場合はTrue
			return valueA < valueB;  
		case "<=":
		case "=<": // 左辺と右辞が等しい値である場合はTrue
			return valueA <= valueB;  
		default:
			// error
			return false;
		}
	}

	public enum filterstep {
		field, 
		controll, 
		value, 
	}
}

[System.Serializable]
public class SaveData_SequenceHundle_MathValue : ISavedata
{
	/// <summary>
	/// Each KeyValueList is one group of mathdata, with its entries flattened into the KeyValue
	/// array.
	/// </summary>
	[System.Serializable]
	public class KeyValueList {
		public string Key;
		public KeyValue[] Value = new KeyValue[0];
	}
	[System.Serializable]
	public class KeyValue {
		public string Key;
		public string Value;
	}
	public KeyValueList[] data = new KeyValueList[0];
}
