using UnityEngine;

/// <summary>
/// Container result screen, added by the container with the result to show. It is
/// added straight to the frame and stays shown until RemoveLocation.
/// </summary>
public class LLState_Lobby_ContainerResult : LLState_Lobby_Base<Lobby_ContainerResult>
{
	public GachaMainResult GachaResult { get; private set; }
	public GachaSettingData GachaSetting { get; private set; }

	public LLState_Lobby_ContainerResult(GachaMainResult result, GachaSettingData setting, object e) : base(e)
	{
		GachaResult = result;
		GachaSetting = setting;
	}

	public void RemoveLocation()
	{
		LocationEntityBase<BackGroundFrame>.RemoveLocation(this);
	}
}
