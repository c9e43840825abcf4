using UnityEngine;

/// <summary>
/// Item shop of the shop tab.
/// </summary>
public class LLState_Lobby_ShopItem : LLState_Lobby_Base<Lobby_ShopItem>
{
	public LLState_Lobby_ShopItem(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
