using UnityEngine;

/// <summary>
/// Recovery item shop of the shop tab.
/// </summary>
public class LLState_Lobby_ShopItemRecovery : LLState_Lobby_Base<Lobby_ShopItemRecovery>
{
	public LLState_Lobby_ShopItemRecovery(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
