using UnityEngine;

/// <summary>
/// Telmerio shop of the shop tab. It switches between the single, set and skin shops; enabling
/// a layout again makes it fetch the item list and rebuild its screen.
/// </summary>
public class Lobby_ShopTelmerio : Lobby_Basic<Lobby_ShopTelmerio>
{
	private ShopTelmerioLayout layout
	{
		get { return GetComponentInChildren<ShopTelmerioLayout>(true); }
	}

	private ShopTelmerioSkinLayout skinLayout
	{
		get { return GetComponentInChildren<ShopTelmerioSkinLayout>(true); }
	}

	public void ShowTelmerioShop()
	{
		showLayout(ShopTelmerioLayout.Mode.Single);
	}

	public void ShowTelmerioSetShop()
	{
		showLayout(ShopTelmerioLayout.Mode.Set);
	}

	public void ShowTelmerioSkinShop()
	{
		if (layout != null)
		{
			layout.gameObject.SetActive(false);
		}
		if (skinLayout != null)
		{
			skinLayout.gameObject.SetActive(true);
			skinLayout.Show();
		}
	}

	private void showLayout(ShopTelmerioLayout.Mode mode)
	{
		if (skinLayout != null)
		{
			skinLayout.gameObject.SetActive(false);
		}
		if (layout != null)
		{
			layout.SetMode(mode);
			layout.gameObject.SetActive(false);
			layout.gameObject.SetActive(true);
		}
	}
}
