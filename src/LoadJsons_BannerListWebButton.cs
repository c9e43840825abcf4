/*
 * Builds button banners for one gacha webview group from the GachaWVB category, matching
 * SubCategory as text, so "03" does not match group 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadJsons_BannerListWebButton : LoadJsons_BannerList
{
	public static List<BannerListWebButton> getWebViewList(int aGroupId)
	{
		List<BannerListWebButton> new_list = new List<BannerListWebButton>();
		var list = LoadJsons_BannerList.getBannerList(BannerList.CategoryEnum.GachaWVB);
		foreach(var item in list){
			if(item.SubCategory == aGroupId.ToString()){
				BannerListWebButton work = new BannerListWebButton(item);
				new_list.Add(work);
			}
		}
		return new_list;
	}
}
