using UnityEngine;

/// <summary>
/// Catalog of the other menu.
/// </summary>
public class LLState_Lobby_OtherCatalog : LLState_Lobby_ChildBase<Lobby_OtherCatalog>
{
	public LLState_Lobby_OtherCatalog(bool startup_setactive = false) : base(startup_setactive)
	{
		// Back from this sub-screen returns to the Other menu.
		parentState = typeof(LLState_Lobby_Other);
	}
}
