/*
 * Sends the login request that activates the stored account. Load either finishes at once without
 * a request, when there is no account or a login already happened, or clears the session and hands
 * off to the base loader. accessCheck gates the request on network identifiers and an existing
 * account, and OnMissmatched ends the load when the gate is closed. OnDataStatus turns five server
 * error codes into a dialog that restarts at the boot frame, and setParamExtension passes the
 * parsed response to Account.Activate. The posted fields come from
 * NlibAccountPostParameter.LoginParameter.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 0.アカウントの有無を確認
/// ・外部DB
/// </summary>
public class LoadJsons_LoginCheckparams : ILoadJsonUserNlib<JsonData_LoginCheckparams, LoginCheckparams>
{
	/// <summary> ローカルデータ切り替え </summary>
	public NlibAccountPostParameter nlibAccountPostParameter = new NlibAccountPostParameter();

	public override bool isFastLoad() { return true; }

	/// <summary> ロード開始 </summary>
	public override void Load()
	{
		//GameFrameからGameDataが来るときがある
		if (Account.isAccount == false || Account.isLogin == true)
		{
			Debug.Log(
				"<color=#999999>...cache @LoadJsons_LoginCheckparams / Account.isAccount {0}| Account.isLogin {1}</color>",
				new object[] { Account.isAccount, Account.isLogin }
			);
			// The skipped path still marks the load as started and finishes through OnLoad, so
			// callers see completion even though nothing is sent.
			setStarted();
			OnLoad();
			return;//通信を行わない
		}
		Debug.Log("<color=#ffffff>...load @LoadJsons_LoginCheckparams</color>");
		// The session is cleared only on the path that actually sends the login request.
		Account.clearSession();
		base.Load();
	}


	/// <summary> ロードエラー </summary>
	public override void OnError(object message)
	{
		base.OnError(message);
	}


	/// <summary>
	/// 通信前処理で無事故検査時に使用
	/// true  => 通信を行える
	/// false => 通信を行えない
	/// </summary>
	protected override bool accessCheck()
	{
		// False when neither a SIM serial nor a MAC address can be read, or when no account
		// exists; false keeps the request from being sent.
		return nlibAccountPostParameter.isWiFiNotFound() == false && Account.isAccount;
	}
	/// <summary> 通信を行えない場合 </summary>
	protected override void OnMissmatched()
	{
		Debug.Log("OnMissmatched");

		// Only the no-network case switches to the login error view; a missing account alone just
		// ends the load.
		if (nlibAccountPostParameter.isWiFiNotFound())
		{
			BackGroundFrame.additive_state = new LLState_LoginError(LLState_LoginError.Viewtype.NETWORKERROR_NOTFOUNDWIFI);
		}
		setLoaded(true);
	}

	/// <summary> ゲームデータの定義値は不正通信未対策のため使用しない </summary>
	public enum DataStatus
	{
		andapp_personal_data_insert_error	= 2100028,	// 個人情報の初期登録に失敗しました
		andapp_personal_data_not_found		= 2100029,	// 本登録が失敗しましたIDが取得できませんでした
		andapp_user_data_tmp_not_found		= 2100030,	// 個人情報登録が失敗しましたIDが取得できませんでした
		andapp_user_data_tmp_insert_error	= 2100031,	// 個人情報登録に失敗しましたID不正です
		andapp_user_data_tmp_update_error	= 2100032,	// 個人情報更新に失敗しました
	}
	/// <summary> 不正な状態なら強制落ちです </summary>
	public override void OnDataStatus(int status)
	{
		// Only positive statuses are checked. The five listed codes raise the error dialog, and
		// every status, listed or not, still reaches the base handler afterwards.
		if (0 < status) {
			DataStatus s = (DataStatus)status;
			switch (s)
			{
				case DataStatus.andapp_personal_data_insert_error  :
				case DataStatus.andapp_personal_data_not_found     :
				case DataStatus.andapp_user_data_tmp_not_found     :
				case DataStatus.andapp_user_data_tmp_insert_error  :
				case DataStatus.andapp_user_data_tmp_update_error  : statusError(s); break;
			}
		}
		base.OnDataStatus(status);
	}
	/// <summary> エラーメッセージ表示後に落とす </summary>
	void statusError(DataStatus status)
	{
		// DataStatus.andapp_user_data_tmp_not_found        : 個人情報登録が失敗しましたタイトル|個人情報登録が失敗しましたID不正です
		// DataStatus.andapp_user_data_tmp_insert_error     : 個人情報登録が失敗しましたタイトル|個人情報登録が失敗しましたID不正です
		var ss = Messages.get(BackGroundFrame.getInstance().transform, "LoadJsons_LoginCheckparams.statusError", (int)status).Split(',');
		// The message text is split on commas into title, body and button label, so it needs at
		// least three parts or ss[2] throws. Pressing OK closes the dialog and sets the background
		// frame's next state to a new boot state.
		DialogController.setActive(new string[]{ss[0],ss[1]}, new Dictionary<DialogController.selector,DialogController.Customize>()
		{
			{DialogController.selector.ok, new DialogController.Customize()
			{
				text = ss[2],
				action = new Action(()=>
				{
					DialogController.setActive(false);
					BackGroundFrame.next_state = new LLState_BootFrame(true);
				})
			}}
		}
		, DialogRequestManager.Request.RequestType.message);
	}

	/// <summary> 通信先の登録名 </summary>
	public override string getMyApiName()
	{
		return ApiTarget.Name.Login.ToString();
	}
	/// <summary> ゲームサーバーに渡すパラメータ </summary>
	protected override Dictionary<string, object> getNlibPostParameter()
	{
		return nlibAccountPostParameter.LoginParameter();
	}
	/// <summary> シーン遷移等更に行うなら使用する </summary>
	protected override void setParamExtension(ref ISetting val)
	{
		// The cast uses as, so a value that isn't LoginCheckparams reaches Account.Activate as
		// null.
		var p = val as LoginCheckparams;
		Account.Activate(p);
		base.setParamExtension(ref val);
	}
}
