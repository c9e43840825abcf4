using UnityEngine;

/// <summary>
/// Slot of the character catalog. OnView hands the slot's sub pilot to its icon.
/// </summary>
public class CardObjBaseCaracter : ItemObjBase
{
	public UICardControllCaracter uiCardControll;
	public MstSubPilot m_subpilot;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseCaracter item)
	{
		if (uiCardControll != null)
		{
			uiCardControll.m_SubPilot_Join = item.m_subpilot;
		}
	}
}
