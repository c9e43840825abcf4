/*
 * Asks the server to unlock one battle container slot and applies the returned container state to
 * the owner profile. The parse hook builds an UnlockBattleContainerResult, and OnDataStatus
 * records the status. OnLoad calls onFinish for status 0 or the warning callback otherwise. When a
 * result exists, it then copies the slot contents, statuses, unlock target and remaining time into
 * the profile, updates the local push time and runs the base handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadJsons_UnlockBattleContainer : ILoadJsonUserNlib<JsonData_UnlockBattleContainer, JsonData_UnlockBattleContainer>
{
	public enum DataStatus
	{
		none = 0,
		no_container = 1400002,
		no_set_timer = 1400003,
	}

	private int _BattleContainerNum = 0;
	public int BattleContainerNum { set{ _BattleContainerNum = value; } }

	private int _IsDisCount = 0;
	public int IsDisCount { set{ _IsDisCount = value; } }
	
	private int _DataStatus = 0;

	private Action<DataStatus> _onWarning;

	private Action<UnlockBattleContainerResult> _onFinish;
	public Action<UnlockBattleContainerResult> onFinish { set{ _onFinish = value; } }

	private Action _onError;
	private Action onError { set{ _onError = value; } }

	Action<DataStatus> onWarning
	{
		set{ _onWarning = value; }
	}

	private UnlockBattleContainerResult _ContainerResult = null;

	public override void OnLoad()
	{
		// The callbacks run before the null check below, so onFinish can receive null when no
		// response was parsed.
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

		// Without a parsed result the method returns early, so the profile, LocalPush and
		// base.OnLoad are all skipped.
		if(_ContainerResult == null)
		{ 
			return;
		}

		// The profile is updated for warning statuses as well as for 0, whenever a result exists.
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

		// A remaining time of 0 leaves the scheduled push time untouched.
		if(this._ContainerResult.unlock_remaining_time != 0) {
			// The value is treated as seconds, so 90 puts the next opened time 90 seconds from
			// now.
			LocalPush.nextOpenedTime = DateTime.Now.AddSeconds(this._ContainerResult.unlock_remaining_time);
			LocalPush.updateOpenedTime = true;
		}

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
		// The status is stored for the next OnLoad, where any nonzero code selects the warning
		// path.
		_DataStatus = status;
		base.OnDataStatus(status);
	}
	
	// <summary>
	// このクラスのAPIURLを取得するためのAPI名を子クラスで設定するためのメソッド
	// この出力した値 + "Url" でUrlReferenceフィールドの名前にする
	// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.UnlockBattleContainer.ToString();
	}
	
	// <summary>
	// POSTするパラメーターのをここに作る
	// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		// Posts the slot number as battle_container_num; it stays 0 until BattleContainerNum is
		// assigned.
		Dictionary<string, object> _PostParam = new Dictionary<string, object> ()
		{
			{"battle_container_num", this._BattleContainerNum},
		};	
		
		return _PostParam;
	}

	protected override void setParamExtensionParseBefore( ref LitJson.JsonData val)
	{
		LitJson.JsonData _Value = val;
		_ContainerResult = new UnlockBattleContainerResult(_Value);
		val = _Value;
	}
}
