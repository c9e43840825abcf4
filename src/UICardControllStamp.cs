using UnityEngine;

/// <summary>
/// Stamp icon of the stamp setting list. A click puts the stamp in the selected slot.
/// </summary>
public class UICardControllStamp : UICardControll
{
	private StampJoin _StampJoin;

	public StampJoin StampJoin
	{
		get { return _StampJoin; }
		set
		{
			_StampJoin = value;
			if (card_base != null && _StampJoin != null && _StampJoin.mst != null)
			{
				UtilityUI.SetStamp(card_base, _StampJoin.mst);
			}
		}
	}

	private void OnStampClick()
	{
		if (_StampJoin == null || LocationEntityBase<Lobby_OtherStampSetting>.getInstance() == null)
		{
			return;
		}
		LocationEntityBase<Lobby_OtherStampSetting>.getInstance().OnClickStamp(_StampJoin.mst);
	}

	protected override void awakeControll()
	{
		base.awakeControll();
		AddEventTrigger(gameObject, this, "OnStampClick", "onClick");
	}
}
