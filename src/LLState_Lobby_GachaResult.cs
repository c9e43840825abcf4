using UnityEngine;

/// <summary>
/// Gacha result screen, added by the gacha executor (or a ticket) with the result to show. It is
/// added straight to the frame and stays shown until RemoveLocation.
/// </summary>
public class LLState_Lobby_GachaResult : LLState_Lobby_Base<Lobby_GachaResult>
{
	public GachaMainResult GachaResult { get; private set; }
	public GachaSettingData GachaSetting { get; private set; }

	public LLState_Lobby_GachaResult(GachaMainResult result, GachaSettingData setting, object e) : base(e)
	{
		GachaResult = result;
		GachaSetting = setting;
	}

	public void RemoveLocation()
	{
		LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
	}
}
