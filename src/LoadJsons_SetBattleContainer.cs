/*
 * Sends a gacha id to the set-battle-container API and reports the outcome.
 * setParamExtensionParseBefore turns the raw JSON into a SetBattleContainerResult, and
 * OnDataStatus records the server status. OnLoad then calls onFinish for status 0 or the warning
 * callback for any other status, and base handling follows in both cases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadJsons_SetBattleContainer : ILoadJsonUserNlib<JsonData_SetBattleContainer, JsonData_SetBattleContainer>
{
	public enum DataStatus
	{
		none = 0,
	}

	private int _GachaID = 0;
	/// <summary>
	/// Assigning ContainerType stores the value that getNlibPostParameter later posts as gacha_id.
	/// </summary>
	public int ContainerType { set{ _GachaID = value; } }
	
	private int _DataStatus = 0;

	private Action<DataStatus> _onWarning;

	private Action<SetBattleContainerResult> _onFinish;
	public Action<SetBattleContainerResult> onFinish { set{ _onFinish = value; } }

	private Action _onError;
	private Action onError { set{ _onError = value; } }

	Action<DataStatus> onWarning
	{
		set{ _onWarning = value; }
	}

	private SetBattleContainerResult _ContainerResult = null;


	public override void OnLoad()
	{
		// If OnDataStatus never ran, the status stays 0 and the finish path is taken; the result
		// passed is null when no response was parsed.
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

		base.OnDataStatus(status);
	}
	
	// <summary>
	// このクラスのAPIURLを取得するためのAPI名を子クラスで設定するためのメソッド
	// この出力した値 + "Url" でUrlReferenceフィールドの名前にする
	// </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.SetBattleContainer.ToString();
	}

	// <summary>
	// POSTするパラメーターのをここに作る
	// </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> _PostParam = new Dictionary<string, object> ()
		{
			{"gacha_id", _GachaID}
		};	
		
		return _PostParam;
	}

	protected override void setParamExtensionParseBefore( ref LitJson.JsonData val)
	{
		LitJson.JsonData _Value = val;
		// The result is built from the unparsed JSON and kept for OnLoad; val is written back
		// unchanged.
		_ContainerResult = new SetBattleContainerResult(_Value);
		val = _Value;
	}
}
