/*
 * Fetches banner data from the server API and hands it to the BannerManager instance, whose
 * banners dictionary then backs the static lookups. The request posts no parameters. After
 * loading, OnLoad stores the banners, fires a one-shot callback and may ask the lobby UI to
 * reload. It then runs the base handling and, when an owner-profile loader exists, queues a step
 * that releases that loader's flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//バナー情報取得(XML汎用バナー元のバナー取得方式)

public class LoadJsons_BannerList : ILoadJsonUserNlib<JsonData_BannerList, BannerList>
{
	public enum CallFromType
	{
		none,
		attachBannerJsonToWait,
	}
	public LoadJsons_BannerList.CallFromType callFrom;
	public Action OnLoadAction	= ()=>{return ;};
	
	public override string getMyApiName()
	{
		return ApiTarget.Name.GetBannerInfoData.ToString();
	}
	
	protected	override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object>	postParam = new Dictionary<string, object>(){
		};	
		
		return	postParam;
	}
	
	/// <summary>
	/// The as-cast yields null for any Tr other than BannerList, because the dictionary type must
	/// match exactly.
	/// </summary>
	public override Dictionary<string, Tr> GetAll<Tr>()
	{
        return getBanner() as Dictionary<string, Tr>;
	}
	
	public override Tr Get<Tr>(string index)
	{
        // Returns null for an unknown key. A known key is cast to Tr with as, so a mismatched Tr
        // also yields null.
        return getBanner().ContainsKey(index) ? getBanner()[index] as Tr : null;
	}
	
	public static	Dictionary<string, BannerList>	getBanner()
	{
		// With no BannerManager instance this returns a new empty dictionary; otherwise it returns
		// the manager's banners field itself.
		return	LocationEntityBase<BannerManager>.getInstance() == null ? new Dictionary<string, BannerList>() : LocationEntityBase<BannerManager>.getInstance().banners;
	}
	public static List<BannerList>	getBannerList( BannerList.CategoryEnum category )
	{
		// Keeps banners whose Category string equals the enum member's name, so a member X matches
		// only the Category "X".
		return	getBanner().Where( c => c.Value.Category == category.ToString() ).Select( c => c.Value ).ToList();
	}

	public override void  OnLoad()
	{
		if(LocationEntityBase<BannerManager>.getInstance() != null )
		{
			LocationEntityBase<BannerManager>.getInstance().banners	= this.data;
			LocationEntityBase<BannerManager>.getInstance().checkItOut();
		}
		
		OnLoadAction();
		// Resetting the callback to a no-op makes each assigned action run at most once per
		// assignment.
		OnLoadAction = ()=>{return;};
		
		switch(this.callFrom)
		{
		case LoadJsons_BannerList.CallFromType.none:
			// The UI is flagged for reload only on the none path, and only while both the lobby
			// home and the banner manager exist; attachBannerJsonToWait leaves it untouched.
			if(LocationEntityBase<Lobby_Home>.getInstance() != null && LocationEntityBase<BannerManager>.getInstance() != null )
			{
				LocationEntityBase<BannerManager>.getInstance().reloadui		= true;
			}
			break;
		case LoadJsons_BannerList.CallFromType.attachBannerJsonToWait:
			break;
		}
		
		
		base.OnLoad();
		
		
		if(LoadJsons_OwnerProfile.GetInstance() != null)
		{
			// The first delegate checks isLoaded() and the second releases the owner-profile flag.
			// This queue entry is only created while an owner-profile loader instance exists.
			QueboxCollection.createQueboxAndAddQue("LoadJsons_BannerList.OnLoad",()=>{return isLoaded();},()=>{LoadJsons_OwnerProfile.ReleaseFlag();});
		}
	}
}
