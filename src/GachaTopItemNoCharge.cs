/*
 * Free-gacha version of the gacha top item. Set runs the base setup, calls BtnUpdate and records
 * the owner's friendPoint in old_point. When the page has a once gacha, UpdateLottery writes the
 * current friendPoint to Label_token; on unforced calls it does so only while friendPoint differs
 * from the recorded value.
 */
using UnityEngine;

public class GachaTopItemNoCharge : GachaTopItem
{
	protected override void Set()
	{
		base.Set();
		
		UserProfile profile = ParameterUserProfile.OwnerProfile ;
		if( profile == null )
		{
			return ;
		}

		BtnUpdate();
		old_point = profile.friendPoint ;
	}
	
	protected override bool isEnough(GachaSettingData setting)
	{
		return isEnough2(setting, false) ;
	}
	
	protected bool isEnough2( GachaSettingData setting, bool isMax )
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile ;
		
		if( profile != null && setting != null )
		{
		}
		
		return true ;
	}
	
	protected override void UpdateLottery( bool force )
	{
		UserProfile profile = ParameterUserProfile.OwnerProfile ;
		if( profile == null )
		{
			return ;
		}
		
		if( _pageData == null )
		{
			return ;
		}
		
		bool change = false ;
		
		// Without a once gacha, the token label is never updated here.
		if( _pageData.onceGacha != null )
		{
			// For example, a recorded 300 and a current 310 count as a change, so the label is
			// rewritten to 310 on every unforced call while the two differ.
			change = (old_point != profile.friendPoint) ;
			if( !change && !force )
			{
				return ;
			}
		
			if( Label_token )
			{
				Label_token.text = string.Format("{0}", profile.friendPoint) ;
			}
		}
	}

	public override void BtnUpdate()
	{
		if( _pageData == null )
		{
			return ;
		}

		if( _pageData.onceGacha != null )
		{
		}

		if( _pageData.moreGacha != null )
		{
		}
	}

	// なんか生存確認でこける人が多いので入れておく
	protected override void OnButtonOnce()
	{
		if( _pageData != null && _pageData.onceGacha != null )
		{
		}
	}
	
	// なんか生存確認でこける人が多いので入れておく
	protected override void OnButtonMoreTimes()
	{
		if( _pageData != null && _pageData.moreGacha != null )
		{
		}
	}
}
