using UnityEngine;

/// <summary>
/// Battle preparation of the battle tab. The static flags tell the battle screens which kind of
/// battle is being prepared; the battle tab resets eventBattle whenever it is shown.
/// </summary>
public class LLState_Lobby_BattleSetting : LLState_Lobby_Base<Lobby_BattleSetting>
{
	public static bool eventBattle;
	public static bool coopBattle;
	public static bool rankingBattle;

	public LLState_Lobby_BattleSetting(bool startup_setactive = false) : base(startup_setactive)
	{
	}
}
