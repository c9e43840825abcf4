/*
 * Story mission tab handler whose only tap action writes a debug log.
 */
using UnityEngine;

internal class APEvent_Lobby_MissionListStory : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// タブがタップされた時
	/// </summary>
	public void OnTap()
	{
		Debug.Log("test");
	}
}
