/*
 * Event ticket version of the gacha top item. Set runs the base setup, then BtnUpdate takes the
 * event ticket item id from the once gacha, or from the more gacha when there is no once gacha. It
 * then records friendPoint in old_point and forces UpdateLottery. event_ticket finds that item in
 * the shared owner item list, and event_ticket_name loads the item's master name once and caches
 * it.
 */
using UnityEngine;
using System.Linq;

public class GachaTopItemEvent : GachaTopItem
{
	[SerializeField]
	int event_tickeid = 0;
	/// <summary>
	/// Cache for event_ticket_name. Once filled it is kept, so a later change of event_tickeid does
	/// not refresh the name.
	/// </summary>
	string _event_ticket_name;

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

		UpdateLottery(true);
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
		
		GachaSettingData gachaSetting = (_pageData.onceGacha != null) ? _pageData.onceGacha : _pageData.moreGacha ;
		if( gachaSetting != null )
		{
			if( !change && !force )
			{
				return ;
			}
			
			if( Label_token )
			{
			}
		}
	}

	public override void BtnUpdate()
	{
		if( _pageData == null )
		{
			return ;
		}

		// The once gacha's item id wins; the more gacha's id is used only when there is no once
		// gacha.
		if( _pageData.onceGacha != null )
		{
			event_tickeid = _pageData.onceGacha.itemId;
		}
		
		if( _pageData.moreGacha != null && _pageData.onceGacha == null )
		{
			event_tickeid = _pageData.moreGacha.itemId;
		}
	}
	
	private int event_ticketnum
	{
		get
		{
			// Zero when the event ticket is not owned.
			return (event_ticket == null) ? 0 : event_ticket.num ;
		}
	}
	
	private string event_ticket_name
	{
		get
		{
			if( string.IsNullOrEmpty(_event_ticket_name) )
			{
				// Falls back to the name チケット when the item master has no entry for the id.
				MstItem m = ILoadJsonUserDefault<MstItem>.GetInstance().Get(event_tickeid.ToString());
				if (m == null) m = new MstItem() { name = "チケット" };
				_event_ticket_name = m.name;
			}
			
			return _event_ticket_name ;
		}
	}
	
	// 所有チケットデータ
	private GetItemUserData event_ticket
	{
		get
		{
			// Returns the first owned item whose mstId matches event_tickeid, or null.
			if( itemList != null && itemList.Where(c => c.mstId == event_tickeid).Count() > 0 )
			{
				return itemList.Find(c => c.mstId == event_tickeid) ;
			}
			return null ;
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
