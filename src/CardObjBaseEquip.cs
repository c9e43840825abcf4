using UnityEngine;

/// <summary>
/// Slot of a part list. OnView hands the slot's part to its icon.
/// </summary>
public class CardObjBaseEquip : ItemObjBase
{
	public UICardControllEquip uiCardControll;
	public EquipJoin equipJoin;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseEquip item)
	{
		if (uiCardControll != null)
		{
			uiCardControll.equipJoin = item.equipJoin;
		}
	}
}
