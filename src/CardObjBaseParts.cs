using UnityEngine;

/// <summary>
/// Slot of the part catalog. OnView hands the slot's part to its icon.
/// </summary>
public class CardObjBaseParts : ItemObjBase
{
	public UICardControllParts uiCardControll;
	public WeaponStatus m_subpilot;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseParts item)
	{
		if (uiCardControll != null)
		{
			uiCardControll.m_SubPilot_Join = item.m_subpilot;
		}
	}
}
