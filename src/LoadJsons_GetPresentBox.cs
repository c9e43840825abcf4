using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// プレゼントBOXデータ取得
/// </summary>
public class LoadJsons_GetPresentBox : ILoadJsonUserNlib <JsonData_PresentBox, PresentBoxData> {

	public Action onFinish;

	public enum DataStatus
	{
		/// <summary>
		/// Server data status for a present box with no entries.
		/// </summary>
		empty_present = 140003,
	}

	public int received;

	public override string getMyApiName ()
	{
		return ApiTarget.Name.GetPresentBoxData.ToString();
	}
	
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		var param = new Dictionary<string, object>();
		param.Add("received", received);
		return param;
	}
	
	/// <summary>
	/// onFinish runs before base.OnLoad.
	/// </summary>
	public override void OnLoad ()
	{
		if (onFinish != null)
		{
			onFinish();
		}
		base.OnLoad ();
	}

	protected override void setParamExtension (ref ISetting val)
	{
		base.setParamExtension (ref val);
	}
}

[System.Serializable]
public class PresentBoxData : PrizeData
{
	/// <summary>
	/// The present category.
	/// </summary>
	public int presentCategory {get; set;}
	/// <summary>
	/// The type.
	/// </summary>
	public int type {get; set;}
	/// <summary>
	/// The name of the parameter.
	/// </summary>
	public string param {get; set;}
	/// <summary>
	/// The received.
	/// </summary>
	public bool received {get; set;}
	/// <summary>
	/// The create date.
	/// </summary>
	public MyDateTime createDate {get; set;}
	/// <summary>
	/// The receive date.
	/// </summary>
	public MyDateTime receiveDate {get; set;}
	/// <summary>
	/// The receive_limit date.
	/// </summary>
	public MyDateTime receiveLimitDate {get; set;}
	/// <summary>
	/// The present.
	/// </summary>
	public PresentData[] present {get; set;}

	/// <summary>
	/// Initial the specified aVal.
	/// </summary>
	/// <param name="aVal">A value.</param>
	public bool initial(PresentData aVal)
	{
		// Copies from aVal only the fields still at 0, so values already set are kept.
		if (category == 0)
		category = aVal.category;			// 0:モンスター 4:アイテム
		if (count == 0)
		count = aVal.count;
		if (itemId == 0)
		itemId = aVal.itemId;

		// Returns true at the first master table that resolves the entry, checked in this order.
		// Returns false when none does.
		MstItem item = getMstItem<MstItem> ();
		if(item != null)
		{
			return true;
		}

		MstMonster monster = getMstItem<MstMonster> ();
		if(monster != null)
		{
			return true;
		}

		WeaponStatus weaponStatuse = getMstItem<WeaponStatus> ();
		if(weaponStatuse != null)
		{
			return true;
		}
		
		MstSubPilot subPilot = getMstItem<MstSubPilot>();
		if(subPilot != null)
		{
			return true;
		}
		
		MstTitle title = getMstItem<MstTitle>();
		if(title != null)
		{
			return true;
		}
		
		MstSkin skin = getMstItem<MstSkin>();
		if(skin != null)
		{
			return true;
		}

		MstStamp stamp = getMstItem<MstStamp>();
		if(stamp != null)
		{
			return true;
		}

		MstEvolutionMaterial material = getMstItem<MstEvolutionMaterial>();
		if(material != null)
		{
			return true;
		}
		return false;
	}
}
