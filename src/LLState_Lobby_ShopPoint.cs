using UnityEngine;

/// <summary>
/// Point shop of the shop tab.
/// </summary>
public class LLState_Lobby_ShopPoint : LLState_Lobby_Base<Lobby_ShopPoint>
{
	public LLState_Lobby_ShopPoint(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
