/*
 * Sends an equipment combine request. base_id and an optional star-joined material_ids list are
 * posted. The base item's level and exp are stored in the result before base processing, and
 * OnLoad and OnError pass the result or the failure to the assigned callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class LoadJsons_CombineEquipment : ILoadJsonUserNlib<JsonData_CombineEquipmentResult, CombineEquipmentResult>
{

	public System.Action<CombineEquipmentResult> onFinish;
	public System.Action onError;

	public int base_id;
	public List< int > material_ids = new List<int>();
	private CombineEquipmentResult _result;

	override public string getMyApiName()
	{
		return ApiTarget.Name.CombineEquipment.ToString();
	}

	override protected Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object>  prms = new Dictionary<string, object>();
		prms.Add("base_id", base_id);
		if(0 < material_ids.Count)
		{
			// Example: material_ids [12, 34] posts "12*34"; an empty list leaves the key out.
			prms.Add("material_ids", string.Join("*", ((from c in material_ids select c.ToString()).ToArray())));
		}


		return prms;
	}

	override protected void setParamExtension(ref ISetting val)
	{
		_result = (val as CombineEquipmentResult);
		_result.base_id = base_id;
		// Single requires exactly one owned equipment whose trn id equals base_id; LINQ throws
		// otherwise.
		EquipJoin bEquip = EquipManager.JoinOfHaving().Single( c => c.trn != null ? c.trn.id == base_id : false);
		_result.old_level = bEquip.trn.level;
		_result.old_exp = bEquip.trn.exp;
		base.setParamExtension(ref val);
	}

	override public void OnError(object message)
	{
		if (onError != null)
		{
			onError();
		}
		base.OnError(message);
	}

	override public void OnLoad()
	{
		if (onFinish != null)
		{
			onFinish(_result);
			// The profile reload runs only when onFinish is set, and only after the callback
			// returns.
			OwnerProfileManager.ReloadWithMissionFlagSet();
		}
		base.OnLoad();
	}
}

public class JsonData_CombineEquipmentResult : JsonData{

}

[Serializable]
public class CombineEquipmentResult : ISetting
{
	/// <summary>
	/// 強化後のが入る
	/// </summary>
	public int base_id { get; set; }

	public int old_level { get; set; }
	public int old_exp { get; set; }

	public int errorCode{get;set;}
	public string errorLog{get;set;}

	public int success{get;set;}
	
	// trnEquip
	public int exp { get; set; }
	public int LevelUp { get; set; }

	public int cost { get; set; }
	public int[] deleteIds { get; set; }

	// trnEquipLogs

	public JsonData baseEquipLog { get; set; }
	public JsonData materialEquipLog { get; set; }
}
