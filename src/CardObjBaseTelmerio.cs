using UnityEngine;

/// <summary>
/// Slot of a machine icon list. OnView hands the slot's machine to its icon.
/// </summary>
public class CardObjBaseTelmerio : ItemObjBase
{
	public UICardControllTelmerio uiCardControll;
	public MonsterJoin monsterJoin;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseTelmerio item)
	{
		if (uiCardControll != null)
		{
			uiCardControll.monsterJoin = item.monsterJoin;
		}
	}
}
