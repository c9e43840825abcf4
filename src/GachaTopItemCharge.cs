/*
 * Paid-currency version of the gacha top item. Set runs the base setup, hooks an optional btn_text
 * button to open the purchase_law web page, and records the owner's totalPaidPoint in old_point.
 * On unforced calls, UpdateLottery returns early while totalPaidPoint still equals that recorded
 * value.
 */
using UnityEngine;

public class GachaTopItemCharge : GachaTopItem
{
	/// <summary>
	/// Looked up under btn_text on each Set; stays null when that child or its UIButton is missing.
	/// </summary>
	UIButton mBtnText = null;

	protected override void Set()
	{
		base.Set();
		
		UserProfile profile = ParameterUserProfile.OwnerProfile ;
		if( profile == null )
		{
			return ;
		}
		
		// 特商法
		Transform trnsBtn = this.transform.Find("btn_text");
		if(trnsBtn != null)
		{
			mBtnText = trnsBtn.GetComponent<UIButton>();
			if(mBtnText != null)
			{
				AddEventTrigger(mBtnText.gameObject, this, "OnWebView", "onClick");
			}
		}
		// Baseline for the change check in UpdateLottery.
		old_point = profile.totalPaidPoint;
	}
	
	protected override bool isEnough(GachaSettingData setting)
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
		
		GachaSettingData gachaSetting = (_pageData.onceGacha != null) ? _pageData.onceGacha : _pageData.moreGacha ;
		if( gachaSetting != null )
		{
			// For example, a recorded 500 and a current 520 count as a change.
			change = (old_point != profile.totalPaidPoint) ;
			if( !change && !force )
			{
				return ;
			}
		}
	}
	
	public override void BtnUpdate()
	{
	}
	
	protected override void OnButtonOnce()
	{
		if( _pageData != null && _pageData.onceGacha != null )
		{
		}
	}
	
	protected override void OnButtonMoreTimes()
	{
		if( _pageData != null && _pageData.moreGacha != null )
		{
		}
	} 

    // 特商法
    private void OnWebView()
    {
		// Opens the purchase_law page only when no web page banner state is already active.
		LLState_WebPageBanner banner = (LocationEntityBase<BackGroundFrame>.getInstance() as BackGroundFrame).getAdditionStateInstance<LLState_WebPageBanner>();
		if(banner == null)
		{
			BannerList bannerInfo		= new BannerList();
			bannerInfo.SubCategory		= "purchase_law" ;
			BackGroundFrame.additive_state 	= new LLState_WebPageBanner(bannerInfo, false);
		}
	}
}
