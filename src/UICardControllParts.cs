using UnityEngine;

/// <summary>
/// Part icon of the part catalog. m_SubPilot_Join is the part shown.
/// </summary>
public class UICardControllParts : UICardControll
{
	public WeaponStatus m_SubPilot_Join { get; set; }

	public void SetIcon()
	{
		if (card_base == null || m_SubPilot_Join == null)
		{
			return;
		}
		UtilityUI.SetPartsIcon(card_base, m_SubPilot_Join);
	}
}
