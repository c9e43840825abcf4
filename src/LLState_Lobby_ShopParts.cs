using UnityEngine;

/// <summary>
/// Parts shop of the shop tab.
/// </summary>
public class LLState_Lobby_ShopParts : LLState_Lobby_Base<Lobby_ShopParts>
{
	public LLState_Lobby_ShopParts(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
