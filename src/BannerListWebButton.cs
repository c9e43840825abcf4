/*
 * Banner variant whose State holds a JSON array of label/webview buttons, parsed lazily by
 * InitialState and then read by offset through getLabel and getWebView.
 */
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class BannerListWebButton : BannerList
{
	[SerializeField]
	private BannerWebButtonInfo[] btnInfo;

	/// <summary>
	/// Leaves Initialized false and btnInfo null, so the first accessor call parses this instance's
	/// own State.
	/// </summary>
	public BannerListWebButton(BannerList aVal)
	{
		Category	= aVal.Category;
		SubCategory	= aVal.SubCategory;
		State		= aVal.State;
		Bundle		= aVal.Bundle;
		Atlas		= aVal.Atlas;
		Image		= aVal.Image;
		GroupType	= aVal.GroupType;
		Order		= aVal.Order;
		Index		= aVal.Index;
	}

	/// <summary>
	/// Shares the Initialized flag with Init: if Init has already run, this does nothing and
	/// btnInfo stays null, so getMax returns 0. A State not starting with "[" logs the warning on
	/// every call because Initialized never becomes true.
	/// </summary>
	public void InitialState()
	{
		if(!Initialized && btnInfo == null &&
			!string.IsNullOrEmpty(State) && State.Trim().StartsWith("["))
		{
			//Jsonでデータが来ていた場合
			btnInfo = LitJson.JsonMapper.ToObject<BannerWebButtonInfo[]>(State.Trim());
			Initialized = true;
		}
		else if(!Initialized)
		{
			Debug.LogWarning(" BannerListWebButton > InitialState : JsonMapper Format Error ");
		}
	}

	public int getMax()
	{
		InitialState();
		if(btnInfo != null){
			var work = btnInfo.Count();
			return work;
		}
		return 0;
	}

	public string getLabel(int aOfs)
	{
		InitialState();
		// Offsets at or past the parsed count return an empty string instead of indexing the
		// array.
		if(getMax() <= aOfs){
			Debug.LogWarning(" BannerListWebButton > getLabel : ....... max over!! ");	//ここにデバッグがなければ、getLabel呼ばなくなるはず。見つけたらバグをとれるようにデバッグ
			return string.Empty;
		}
		return btnInfo[aOfs].label;
	}

	public string getWebView(int aOfs)
	{
		InitialState();
		if(getMax() <= aOfs){
			Debug.LogWarning(" BannerListWebButton > getWebView : ....... max over!! ");	//ここにデバッグがなければ、getWebView呼ばなくなるはず。見つけたらバグをとれるようにデバッグ
			return string.Empty;
		}
		return btnInfo[aOfs].webview;
	}

}

[System.Serializable]
public class BannerWebButtonInfo
{
	public string label;
	public string webview;
}
