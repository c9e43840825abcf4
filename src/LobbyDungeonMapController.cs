/*
 * Singleton lobby component with two editor context-menu entries that pass true or false to the
 * static SetVisibilty, which first checks that an Instance exists.
 */
using UnityEngine;

/// <summary>
/// LobbyDungeonMapController
/// </summary>
public class LobbyDungeonMapController : SystemBase<LobbyDungeonMapController>
{
	[ContextMenu("SetVisibilty True")]
	private void SetVisibiltyTrue()
	{
		SetVisibilty(true);
	}

	[ContextMenu("SetVisibilty false")]
	private void SetVisibiltyfalse()
	{
		SetVisibilty(false);
	}

	public static void SetVisibilty(bool bl)
	{
		if (Instance != null)
		{
		}
	}
}
