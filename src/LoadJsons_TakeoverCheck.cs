using System;
using System.Collections.Generic;

/// <summary>
/// 統合コードチェックAPI
/// </summary>
public class LoadJsons_TakeoverCheck : ILoadJsonUserNlib<JsonData_TakeoverCheck, TakeOverCheck>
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
	/// Static, so it is shared by all instances and keeps the last status until OnDataStatus
	/// overwrites it.
	/// </summary>
	public static int data_status;

	private bool isError = false;
	public Action OnErrorDelegete = () => { };
	public Action OnSucceedDelegete = () => { };

	/// <summary> 通信先の登録名 </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.CheckTakeover.ToString();
	}
	/// <summary> 通信を行えるか </summary>
	protected override bool accessCheck()
	{
		return true;
	}
	/// <summary> 通信を行えない場合 </summary>
	protected override void OnMissmatched()
	{
		Debug.Log(".OnMissmatched");
	}
	/// <summary> ゲームサーバーに渡すパラメータ </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		var s = nlibAccountPostParameter;
		// uid and code must be set before loading, because Trim on null throws
		// NullReferenceException.
		return s.JoinParameter(new Dictionary<string, object>
		{
			{"uid",				uid.Trim() },	//[6/1]nlib BusinessLogic/Action/SessionBase.cs側から数字5桁・数字4桁になった
			{"code",			code.Trim() },	//[6/1]nlib BusinessLogic/Action/SessionBase.cs側から数字5桁・数字4桁になった
			{"gameuser_id",		(Account.Param == null ? string.Empty : Account.Param.gameuser_id)},//空で送信すると初期値になる
			{"backup_id",		DevelopPlayerSettings.instance.backupid},
		});
	}

	//ロードのエラー定義等はこの下
	/// <summary> ロード完了 </summary>
	public override void OnLoad()
	{
		// A non-zero data status or result code counts as failure, and base OnLoad is then
		// skipped.
		if (LoadJsons_TakeoverCheck.data_status != (int)LoadJsons_TakeoverCheck.DataStatus.success || response_container.result_code != 0)
		{
			isError = true;
			OnErrorDelegete();
			return;
		}
		if (isError == false)
		{
			OnSucceedDelegete();
		}
		base.OnLoad();
	}
	/// <summary> ロードエラー </summary>
	public override void OnError(object message)
	{
		// Only the delegate reports the failure. Base OnError is not called.
		isError = true;
		OnErrorDelegete();
	}
	public override void OnDataStatus(int status)
	{
		// The status is only stored here. OnLoad decides success from it.
		LoadJsons_TakeoverCheck.data_status = status;
	}
}
