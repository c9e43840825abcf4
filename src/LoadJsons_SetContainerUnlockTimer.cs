/*
 * Asks the server to start the unlock timer for one battle container slot and applies the answer
 * to the owner profile. The parse hook builds a SetContainerUnlockTimerResult, and OnDataStatus
 * records the status and forwards it to onDataStatus. OnLoad then calls onError when nothing was
 * parsed, onFinish for status 0, or the warning callback otherwise. Next it copies the slot
 * contents, their statuses, the unlock target and the remaining time into the profile, and updates
 * the local push time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//==================
// LoadJsons_SetContainerUnlockTimerApi
// バトルコンテナ解放タイマーセット
//==================
class LoadJsons_SetContainerUnlockTimer : ILoadJsonUserNlib<JsonData_SetContainerUnlockTimer, JsonData_SetContainerUnlockTimer>
{
	/// <summary>
	/// Nonzero codes reach the warning callback cast to this enum; a code not listed here is passed
	/// through as its bare number.
	/// </summary>
	public enum DataStatus
	{
		none = 0,
		already_unlock = 1400001,
		no_container = 1400002,
		no_set_timer = 1400003,
	}

	//==========================
	// Post用のパラメータ
	//==========================
	// 解放するバトルコンテナの番号。1〜4でコンテナの位置を指定します。
	private int _BattleContainerNum = 0;
	public int  BattleContainerNum { set{ _BattleContainerNum = value; } }
	
	//==========================
	// データが送信されてきた場合の処理
	//==========================
	private int _DataStatus = 0;


	//==========================
	// 警告時に送信側に返すAction
	//==========================
	private Action<DataStatus> _onWarning;


	//==========================
	// 送信成功時に送信側に返すAction
	//==========================
	private Action<SetContainerUnlockTimerResult> _onFinish;
	public Action<SetContainerUnlockTimerResult> onFinish { set{ _onFinish = value; } }

	private Action _onError;
	Action onError { set{ _onError = value; } }

	Action<DataStatus> onWarning
	{
		set{ _onWarning = value; }
	}

	private SetContainerUnlockTimerResult _ContainerResult = null;

	/// <summary>
	/// Public hook that receives every raw status code, including 0, before the base status
	/// handling runs.
	/// </summary>
	public Action<int> onDataStatus;


	// <summary>
	// このクラスのAPIURLを取得するためのAPI名を子クラスで設定するためのメソッド
	// この出力した値 + "Url" でUrlReferenceフィールドの名前にする
	// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SetContainerUnlockTimer.ToString();
	}

	// <summary>
	// データ受信時のメソッド
	// </summary>
	public override void OnLoad()
	{
		// Without a parsed result the error callback fires and the method returns, so the profile,
		// LocalPush and base.OnLoad are all skipped.
		if(_ContainerResult == null)
		{
			if(_onError != null)
			{
				_onError();
			}
			return;
		}
		if(_DataStatus == (int)DataStatus.none)
		{
			if(_onFinish != null)
			{
				_onFinish(_ContainerResult);
			}
		}
		else
		{
			if(_onWarning != null)
			{
				_onWarning((DataStatus)_DataStatus);
			}
		}

		// The profile is overwritten whether the status was 0 or a warning, as long as a result
		// exists.
		ParameterUserProfile.OwnerProfile.battleContainer.maxBattleContainerStockNum		= this._ContainerResult.max_battle_container_stock_num;
		
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_1 				= this._ContainerResult.battle_container_1;
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_1			= this._ContainerResult.battle_container_status_1;
		
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_2 				= this._ContainerResult.battle_container_2;
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_2 			= this._ContainerResult.battle_container_status_2;
		
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_3				 	= this._ContainerResult.battle_container_3;
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_3			= this._ContainerResult.battle_container_status_3;
		
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainer_4 				= this._ContainerResult.battle_container_4;
		ParameterUserProfile.OwnerProfile.battleContainer.battleContainerStatus_4			= this._ContainerResult.battle_container_status_4;
		
		ParameterUserProfile.OwnerProfile.battleContainer.unlockTargetNum					= this._ContainerResult.unlock_target_num;
		ParameterUserProfile.OwnerProfile.battleContainer.unlockRemainingTime				= this._ContainerResult.unlock_remaining_time;

		// A remaining time of 0 leaves the scheduled push time as it was; any other value resets
		// it relative to the current time.
		if(this._ContainerResult.unlock_remaining_time != 0) {
			// unlock_remaining_time is treated as seconds, so 3600 sets the next opened time one
			// hour from now.
			LocalPush.nextOpenedTime = DateTime.Now.AddSeconds(this._ContainerResult.unlock_remaining_time);
			LocalPush.updateOpenedTime = true;
		}

		// Called only after all of the profile fields above have been written.
		ParameterUserProfile.ResetContaienrTime();

		base.OnLoad();
	}

	public override void OnError(object message)
	{
		if(_onError != null)
		{
			_onError();
		}
		base.OnError(message);
	}

	public override void OnDataStatus(int status)
	{
		_DataStatus = status;
		if(onDataStatus != null)
		{
			onDataStatus(status);
		}
		base.OnDataStatus(status);
	}

	// <summary>
	// POSTするパラメーターのをここに作る
	// </summary>
	protected	override Dictionary<string, object> getNlibPostParameter()
	{
		// battle_container_num stays 0 until BattleContainerNum is assigned.
		Dictionary<string, object> _PostParam = new Dictionary<string, object> ()
		{
			{"battle_container_num", this._BattleContainerNum}
		};	
		
		return _PostParam;
	}

	protected override void setParamExtensionParseBefore( ref LitJson.JsonData val)
	{
		LitJson.JsonData _Value = val;
		_ContainerResult = new SetContainerUnlockTimerResult(_Value);
		val = _Value;
	}
}
