using UnityEngine;

/// <summary>
/// Sub pilot icon of the character catalog. m_SubPilot_Join is the sub pilot shown.
/// </summary>
public class UICardControllCaracter : UICardControll
{
	public MstSubPilot m_SubPilot_Join { get; set; }

	public void SetIcon()
	{
		if (card_base == null || m_SubPilot_Join == null)
		{
			return;
		}
		UtilityUI.SetMstPilotIcon(card_base, m_SubPilot_Join, 2);
	}
}
