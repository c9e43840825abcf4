/*
 * Caches a base sprite found by the first given name; setPrize only logs an error when that sprite
 * is missing.
 */
using UnityEngine;

public class UIItemControll : UIControllBase {

	UISprite card_base;

	public void setWidget(string[] basename)
	{
		card_base = this.getWidget<UISprite>(basename[0]);
	}

	public void setPrize(PrizeData p)
	{
		if(card_base == null)
		{
			Debug.LogError("missing ui parts of base sprite!");
			return;
		}
	}
	
}
