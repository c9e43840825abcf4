using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen held over the lobby while a network request (loader) runs. When the request has
/// loaded, result_action runs once: close just removes the screen, back also returns to the state
/// it was opened from (fromtype).
/// </summary>
public class LoadingOfNetwork : LocationDefault<LoadingOfNetwork>
{
	public enum dialogType
	{
		close,
		back,
	}

	public Type fromtype;
	public ILoadStreamUser loader;
	public Action result_action;

	public Dictionary<dialogType, Action> result_action_stack;

	public LoadingOfNetwork()
	{
		result_action_stack = new Dictionary<dialogType, Action>()
		{
			{ dialogType.close, () => LocationEntityBase<BackGroundFrame>.RemoveLocation(state) },
			{ dialogType.back, () => {
				LocationEntityBase<BackGroundFrame>.RemoveLocation(state);
				APEvent_Lobby_ChildBase.changeState(fromtype, true);
			}},
		};
	}

	void Update()
	{
		if (loader != null && loader.isLoaded() && result_action != null)
		{
			Action action = result_action;
			result_action = null;
			action();
		}
	}
}
