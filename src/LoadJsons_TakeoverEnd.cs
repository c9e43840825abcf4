/*
 * Sends the takeover-end request with trimmed uid, code and backup id merged with the shared extra
 * parameters. The result goes to OnErrorDelegete or OnSucceedDelegete. OnLoad judges success from
 * the status that OnDataStatus stored in a static field and from the response result code. The
 * request is sent only when a SIM serial or MAC address is readable.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 引き継ぎ終了API
/// </summary>
public class LoadJsons_TakeoverEnd : ILoadJsonUserNlib<JsonData_TakeoverEnd, TakeOverEnd>
{
	public enum DataStatus
	{
		success = 0,//成功
		same_id = 300001,//クレンジングIDが自分自身
		out_of_period = 300002,//有効期限切れ
		unknown_error = 999999,//想定外のエラー
	};

	/// <summary> ローカルデータ切り替え </summary>
	public NlibAccountPostParameter nlibAccountPostParameter = new NlibAccountPostParameter();

	/// <summary> 『クレンジングID』 数字5桁 </summary>
	public string uid;
	/// <summary> 『確認コード』 数字4桁 </summary>
	public string code;
	/// <summary>
	/// Static, so it is shared by all instances and keeps the last status received.
	/// </summary>
	public static int data_status;

	private bool isError = false;
	public Action OnErrorDelegete = () => { };
	public Action OnSucceedDelegete = () => { };

	public override void OnDataStatus(int status)
	{
		LoadJsons_TakeoverEnd.data_status = status;
	}

	/// <summary> 通信先の登録名 </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.EndTakeover.ToString();
	}
	/// <summary> 通信を行えるか </summary>
	protected override bool accessCheck()
	{
		// Unlike the login loaders, this checks only network identifiers and not whether an
		// account exists.
		return nlibAccountPostParameter.isWiFiNotFound() == false;
	}
	/// <summary> 通信を行えない場合 </summary>
	protected override void OnMissmatched()
	{
		Debug.Log(".OnMissmatched");
		if (nlibAccountPostParameter.isWiFiNotFound())
		{
			BackGroundFrame.additive_state = new LLState_LoginError(LLState_LoginError.Viewtype.NETWORKERROR_NOTFOUNDWIFI);
		}
		setLoaded(true);
	}
	/// <summary> ゲームサーバーに渡すパラメータ </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		var s = nlibAccountPostParameter;
		// uid, code and backupid are each trimmed, so all three must be non-null before parameters
		// are built.
		return s.JoinParameter(new Dictionary<string, object>
		{
			{"uid",			uid.Trim() },
			{"code",		code.Trim() },
			{"backup_id",	DevelopPlayerSettings.instance.backupid.Trim() },
		});
	}

	//ロードのエラー定義等はこの下
	/// <summary> ロード完了 </summary>
	public override void OnLoad()
	{
		// A non-zero stored status or a non-zero result code counts as failure. For example, a
		// stored status of 300002 with result code 0 still fails, and base.OnLoad is then skipped.
		if (LoadJsons_TakeoverEnd.data_status != (int)LoadJsons_TakeoverEnd.DataStatus.success || response_container.result_code != 0)
		{
			isError = true;
			OnErrorDelegete();
			return;
		}
		// An earlier OnError on this instance still holds back the success callback, though
		// base.OnLoad runs.
		if (isError == false)
		{
			OnSucceedDelegete();
		}
		base.OnLoad();
	}
	/// <summary> ロードエラー </summary>
	public override void OnError(object message)
	{
		// The base error handler is not called; this only flags the error and notifies the caller.
		isError = true;
		OnErrorDelegete();
	}
}
