/*
 * Stores the constructor arguments in a Setting object; when the post action runs, it copies them
 * onto the LoadingOfNetwork handler, choosing the result action by dialog type, and then runs the
 * base post action.
 */
using System;
using UnityEngine;

public class LLState_LoadingOfNetwork : LLState_Base<LoadingOfNetwork>
{
	public Setting setting;
	public LLState_LoadingOfNetwork(Type fromtype, LoadingOfNetwork.dialogType action, ILoadStreamUser loader)
	{
		setting = new Setting() { fromtype = fromtype, action = action, loader = loader };
	}

	public override void ExecutePostAction()
	{
		LoadingOfNetwork l = location_hundler as LoadingOfNetwork;
		if (l)
		{
			// The dialog type passed to the constructor picks which entry of result_action_stack
			// becomes the active result action.
			l.result_action = l.result_action_stack[setting.action];
			l.fromtype = setting.fromtype;
			l.loader = setting.loader;
		}
		else
		{
			Debug.LogWarning("! missing LoadingOfNetwork @ {0} / {1}", location_hundler, location_hundler as LoadingOfNetwork);
		}
		// This runs on both branches, so a missing handler only logs a warning and the base post
		// action still happens.
		base.ExecutePostAction();
	}

	public class Setting
	{
		public Type fromtype;
		public LoadingOfNetwork.dialogType action;
		public ILoadStreamUser loader;
	}
}
