/*
 * Handles gacha result screen events. Get, skip and detail taps go to the GachaResult component
 * under Lobby_GachaResult. Leaving switches to the back state and removes the extra
 * LLState_Lobby_GachaResult layer. After an API warning or error sets isApiError, lottery results
 * arriving through Event_GachaResult are no longer forwarded.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class APEvent_Lobby_GachaResult : APEvent_Lobby_ChildBase
{
	/// <summary>
	/// Nothing here resets it, so once it is set, every later lottery result is dropped for this
	/// component's life.
	/// </summary>
	private bool isApiError = false;

	//---このクラスを継承する場合はここを変更---
	public static Type _BeckState = typeof(LLState_Lobby_Gasha);
	/// <summary>
	/// Returns the static _BeckState, which is shared by every instance and by any subclass that
	/// does not override backState.
	/// </summary>
	protected override Type backState()
	{
		return _BeckState;
	}
	
	public static void backStateChange(Type t)
	{
		changeState(t);
		LLState_Lobby_GachaResult _state = LocationEntityBase<BackGroundFrame>.getInstance().getAdditionStateInstance <LLState_Lobby_GachaResult>();
		if(_state != null){
			_state.RemoveLocation();
		}
	}
	
	protected virtual void Event_StartTap()
	{
		UnityEngine.Debug.Log ("Event_StartTap");
	}
	
	protected virtual void Event_GetButton()
	{
		UnityEngine.Debug.Log ("Event_GetButton");
		GachaResult result = LocationEntityBase<Lobby_GachaResult>.getInstance().GetComponentInChildren<GachaResult>();
		result.GachaGetEnd();
	}
	
	protected virtual void Event_SkipButton()
	{
		UnityEngine.Debug.Log ("Event_SkipButton");
		GachaResult result = LocationEntityBase<Lobby_GachaResult>.getInstance().GetComponentInChildren<GachaResult>();
		result.GachaSkipEnd();
	
		//ガチャエフェクトをスキップする時はインプットをoffにしておき、
		//スキップ後、結果表示にアニメーションをおく
		this.gameObject.SetActive(false);
	}
	
	protected virtual void Event_DetailButton()
	{
		UnityEngine.Debug.Log ("Event_DetailButton");
		GachaResult result = LocationEntityBase<Lobby_GachaResult>.getInstance().GetComponentInChildren<GachaResult>();
		result.GachaDatailEnd();
	}

	/// <summary>
	/// Always targets LLState_Lobby_Gasha, whatever _BeckState holds.
	/// </summary>
	public static void ErrToBack(){
		backStateChange(typeof(LLState_Lobby_Gasha));
	}

	public virtual void Event_Result_Back()
	{
		backStateChange(backState());
	}

	private void Event_Warning(LoadJsons_GachaMain.DataStatus status)
	{
		LoadJsons_GachaMain.WarningMessage (status);
		isApiError = true;
	}

	private void Event_GachaResult(GachaMainResult val)
	{
		if(isApiError){
			return;
		}
		// SendMessage calls SetLotteryResult on each MonoBehaviour on this gameObject that defines
		// it.
		SendMessage("SetLotteryResult", val);
	}

	private void Event_ApiError()
	{
		isApiError = true;
		// Parts 0 and 1 become the dialog text, and part 2 labels the single left button.
		string[] message = Messages.get(this.transform, "APEvent_Lobby_GachaResult.Event_ApiError").Split(',');
		Dictionary<DialogController.selector,DialogController.Customize> setting;
		setting = new Dictionary<DialogController.selector, DialogController.Customize>() {
			{
				DialogController.selector.SELECTOR_LEFTBUTTON,
				new DialogController.Customize {
					text = message[2],
					action = () => {
						DialogController.setActive (false, null);
					}
				}
			}
		};
		DialogController.setActive (new string[2] {
			message [0],
			message [1]
		}, setting, DialogRequestManager.Request.RequestType.message);
	}

}
