/*
 * Requests the prize list for one gacha id and reports the parsed entry through onFinish before
 * the base load handling runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//ガチャ景品一覧取得

public class LoadJsons_GetGachaPrizeList : ILoadJsonUserNlib<JsonData_GetGachaPrizeList, GetGachaPrizeList>
{
	public Action<GetGachaPrizeList> onFinish = null;

	public	GetGachaPrizeList gachaPrizeList = null;

	//--postパラメーター--//
	public int gacha_id=1;
	
	// <summary>
	// このクラスのAPIURLを取得するためのAPI名を子クラスで設定するためのメソッド
	// この出力した値 + "Url" でUrlReferenceフィールドの名前にする
	// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.GetGachaPrizeList.ToString();
	}

	protected override void setParamExtension(ref ISetting val)
	{
		base.setParamExtension(ref val);
	}

	// <summary>
	// POSTするパラメーターのをここに作る
	// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		// gacha_id defaults to 1, so a request sent without setting it asks for that gacha.
		Dictionary<string, object>	postParam = new Dictionary<string, object>(){
			{"gacha_id", gacha_id}
		};	
		
		return	postParam;
	}

	public override void	OnLoad()
	{
		if(this.onFinish != null)
		{
			// Only the entry stored under key "0" is passed on. If that entry is absent, the
			// callback still runs and receives null.
			this.onFinish(data.ContainsKey("0") ? data["0"] : null);
		}
		
		base.OnLoad();
	}
}
