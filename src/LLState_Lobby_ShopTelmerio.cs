using UnityEngine;

/// <summary>
/// Telmerio shop of the shop tab.
/// </summary>
public class LLState_Lobby_ShopTelmerio : LLState_Lobby_Base<Lobby_ShopTelmerio>
{
	public LLState_Lobby_ShopTelmerio(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
