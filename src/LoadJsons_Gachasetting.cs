/*
 * Loads the gacha list from the server API without posting any parameters. As each entry is
 * parsed, setParamExtension appends it to m_Gachasetting. OnLoad then passes that list to
 * onFinish, if one is set, before the base load handling runs. The enums name price kinds and
 * numbered container kinds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class LoadJsons_Gachasetting : ILoadJsonUserNlib<JsonData_Gachasetting, GachaSettingData>
{
	public enum PriceType {Stone, Point, Ticket}
	public enum ContainerType {
		Support = 1,
		Normal = 2,
		Rare = 3,
		Black = 4,
		SuperRare = 5,
		Premium = 6,
	}
	
	
	public Action<List<GachaSettingData>> onFinish = null;
	
	public List<GachaSettingData> m_Gachasetting = new List<GachaSettingData>();
	
	public readonly string	REMOVE_JSON_PARAMS = " gone ";
	
	public override void	OnLoad()
	{
		if(this.onFinish != null)
		{
			this.onFinish(this.m_Gachasetting);
		}

		base.OnLoad();
	}
	
	// <summary>
	// このクラスのAPIURLを取得するためのAPI名を子クラスで設定するためのメソッド
	// この出力した値 + "Url" でUrlReferenceフィールドの名前にする
	// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.GetGachaList.ToString();
	}
	
	// <summary>
	// POSTするパラメーターのをここに作る
	// </summary>
	protected	override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object>	postParam = new Dictionary<string, object>(){
		};	
		
		return	postParam;
	}
	
	protected override void setParamExtensionParseBefore( ref JsonData val)
	{
		var result = val;
		val = result;
		
	}
	
	
	protected override void setParamExtension(ref ISetting val)
	{

		// Each parsed entry is appended before the base handling, so onFinish receives the entries
		// in parse order; nothing in this class clears the list.
		this.m_Gachasetting.Add(val as GachaSettingData);
		
		base.setParamExtension(ref val);
	}

	private	string	parseCostType(int type)
	{
		// Maps a cost type code to a price name: 1 gives "Stone", 0 gives "Point", and any other
		// value, such as 2 or -1, gives "Ticket".
		switch(type)
		{
		case 1:
			return	PriceType.Stone.ToString();
		case 0:
			return	PriceType.Point.ToString();
		}

		return	PriceType.Ticket.ToString();
	}
}
