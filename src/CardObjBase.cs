using UnityEngine;

/// <summary>
/// Slot of a machine card list: the card control and the machine it shows. OnView hands the
/// slot's data to its card.
/// </summary>
public class CardObjBase : ItemObjBase
{
	public UICardControll uiCardControll;
	public MonsterJoin monsterJoin;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBase item)
	{
		if (uiCardControll != null)
		{
			uiCardControll.monsterJoin = item.monsterJoin;
		}
	}
}
