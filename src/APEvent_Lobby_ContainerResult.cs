/*
 * Handles container result screen events by reusing the gacha result flow, but it targets the
 * ContainerResult component under the Lobby_ContainerResult instance instead. Leaving switches the
 * root state and then removes the extra LLState_Lobby_ContainerResult layer from BackGroundFrame,
 * if there is one.
 */
using UnityEngine;
using System;

public class APEvent_Lobby_ContainerResult : APEvent_Lobby_GachaResult
{
	protected override Type backState()
	{
		return typeof(LLState_Lobby_Home);
	}

	/// <summary>
	/// Hides the base static of the same name. Unlike that one, it switches with NextRootState
	/// rather than changeState before it drops the result layer.
	/// </summary>
	public static void backStateChange(Type t)
	{
		NextRootState(t);
		LLState_Lobby_ContainerResult _state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance <LLState_Lobby_ContainerResult>();
		if(_state != null){
			_state.RemoveLocation();
		}
	}

	protected override void Event_StartTap()
	{
		UnityEngine.Debug.Log ("Event_StartTap");
	}
	
	protected override void Event_GetButton()
	{
		UnityEngine.Debug.Log ("Event_GetButton");
		ContainerResult result = LocationEntityBase<Lobby_ContainerResult>.getInstance().GetComponentInChildren<ContainerResult>();
		result.GachaGetEnd();
	}
	
	protected override void Event_SkipButton()
	{
		UnityEngine.Debug.Log ("Event_SkipButton");
		ContainerResult result = LocationEntityBase<Lobby_ContainerResult>.getInstance().GetComponentInChildren<ContainerResult>();
		result.GachaSkipEnd();
	
		//ガチャエフェクトをスキップする時はインプットをoffにしておき、
		//スキップ後、結果表示にアニメーションをおく
		this.gameObject.SetActive(false);
	}
	
	protected override void Event_DetailButton()
	{
		UnityEngine.Debug.Log ("Event_DetailButton");
		ContainerResult result = LocationEntityBase<Lobby_ContainerResult>.getInstance().GetComponentInChildren<ContainerResult>();
		result.GachaDatailEnd();
	}
	
	/// <summary>
	/// Targets the container state, not the home state that backState returns. The result layer is
	/// removed only after the switch.
	/// </summary>
	public override void Event_Result_Back()
	{
		NextRootStateAdjustLocation(typeof(LLState_Lobby_Container));

		LLState_Lobby_ContainerResult _state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance<LLState_Lobby_ContainerResult>();
		if(_state != null){
			_state.RemoveLocation();
		}
	}
}
