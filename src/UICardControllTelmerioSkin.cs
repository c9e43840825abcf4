using UnityEngine;

/// <summary>
/// Skin icon of the skin list. SkinId is the skin (MstSkin index) and IconName its sprite.
/// </summary>
public class UICardControllTelmerioSkin : UICardControll
{
	public int SkinId { get; set; }
	public string IconName { get; set; }

	public void SetIcon()
	{
		if (card_base == null)
		{
			return;
		}
		MstSkin skin = ILoadJsonUserDefault<MstSkin>.GetInstance().Get(SkinId.ToString());
		if (skin != null)
		{
			UtilityUI.SetMstMonsterSkinIcon(card_base, skin);
		}
		else
		{
			SetSprite(card_base.gameObject, IconName);
		}
	}
}
