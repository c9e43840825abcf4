using UnityEngine;

/// <summary>
/// Slot of the stamp setting list. OnView hands the slot's stamp to its icon.
/// </summary>
public class CardObjBaseStamp : ItemObjBase
{
	public UICardControllStamp CardControll;
	public StampJoin StampJoin;

	public void SetCardView(bool view)
	{
		if (CardControll != null)
		{
			NGUITools.SetActive(CardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseStamp item)
	{
		if (CardControll != null)
		{
			CardControll.StampJoin = item.StampJoin;
		}
	}
}
