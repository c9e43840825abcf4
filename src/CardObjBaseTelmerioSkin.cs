using UnityEngine;

/// <summary>
/// Slot of the skin list. The list puts the skin on the icon itself, so OnView has nothing to hand
/// over.
/// </summary>
public class CardObjBaseTelmerioSkin : ItemObjBase
{
	public UICardControllTelmerioSkin uiCardControll;

	public void SetCardView(bool view)
	{
		if (uiCardControll != null)
		{
			NGUITools.SetActive(uiCardControll.gameObject, view);
		}
	}

	public void OnView(CardObjBaseTelmerioSkin item)
	{
	}
}
