/*
 * Posts a user number and a connect code to finish linking an account, and reports the outcome
 * through two delegates. OnDataStatus stores the server status in a static field that OnLoad and
 * OnError read. A non-zero status, or a non-zero result code on load, calls OnErrorDelegete;
 * otherwise OnLoad calls OnSucceedDelegete and completes the base load. accessCheck stops the
 * request when WiFi is not found, and OnMissmatched then shows that error and marks the load done.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[locationUses(typeof(Account))]
public class LoadJsons_ConnectCodeEnd : ILoadJsonUserNlib<JsonData_ConnectCodeEnd, ConnectCodeEnd>
{
	// APIで返ってくるサーバ側の戻り値定義
	public enum DataStatus
	{
		success = 0, // 成功

		user_data_not_found	= 1300001, // ユーザデータ認証エラー

		andapp_not_find_code				= 2100019, // 接続コードデータなし
		andapp_same_platfrom_not_link		= 2100020, // 同プラットフォームへの接続不可
		andapp_code_expired					= 2100021, // 接続コードデータ有効期限切れ

		andapp_jwk_set_http_request_error	= 2100002, // JWKセットのHTTPリクエストエラー
		andapp_jwt_public_key_error			= 2100003, // 公開鍵取得に失敗
		andapp_jwt_iss_error				= 2100004, // 発行者の値が不正
		andapp_jwt_sub_error				= 2100005, // 件名の値が不正
		andapp_jwt_aud_error				= 2100006, // 対象者の値が不正
		andapp_jwt_typ_error				= 2100007, // JWTタイプの値が不正
		andapp_jwt_iat_error				= 2100008, // 発行日時の値が不正
		andapp_jwt_exp_error				= 2100009, // 有効期限の値が不正
		andapp_jwt_transacation_status_error= 2100010, // データ更新失敗
		andapp_jwt_access_token_error		= 2100011, // アクセストークンの取得に失敗

		andapp_connect_user_myself			= 2100012, // 自分のユーザへの接続は不可

		andapp_player_id_invalid			= 2100013, // PlayerIDが不正
		andapp_player_id_not_found			= 2100014, // PlayerIDが見つからない
		andapp_player_id_conflict			= 2100015, // PlayerIDが競合してます
		andapp_player_id_old_connected		= 2100016, // 古い接続のPlayerIDです

		andapp_server_error					= 2100017, // サーバエラー
		andapp_service_unavailable			= 2100018, // サービスを利用する際はIDトークンが必要です

		andapp_already_link_same_id			= 2100022, // AndAppと連携済み(問題なし)
		andapp_already_link_another_id		= 2100023, // AndAppと連携済み(不正な処理)
		andapp_platform_id_not_found		= 2100024, // 連携しようとしたPlatformIdに該当するユーザデータが存在しない
		andapp_player_unlink_error			= 2100025, // プレイヤーの連携を解除に失敗
		andapp_player_link_misstake			= 2100026, // プレイヤーの連携中に不具合が発生

		andapp_player_no_link				= 2100027  // PlayerIDが連携されていない

		,andapp_user_data_tmp_insert_error	= 2100031  // 一時データの保存に失敗

		,andapp_user_data_tmp_update_error	= 2100032  // 一時データの上書きに失敗

		,andapp_xxx_error					= 2100029

		,unknown_error						= 999999
	}

	public LoadJsons_ConnectCodeEnd()
	{

	}

	public override void OnDataStatus(int status)
	{
		data_status = (DataStatus)status;
	}

	/// <summary>
	/// Because this field is static, one request's status stays visible to later instances until
	/// the next OnDataStatus overwrites it.
	/// </summary>
	public static DataStatus data_status;
	public NlibAccountPostParameter nlibAccountPostParameter = new NlibAccountPostParameter();

	public string uid;		// 番号(enter)
	public string code;		// コード
	public int is_check;	// true：only アカウント存在チェック

	private bool isError = false;

	public override string getMyApiName() { return ApiTarget.Name.ConnectStartToApp.ToString(); }

	protected override bool accessCheck()
	{
		return !nlibAccountPostParameter.isWiFiNotFound() ;
	}


	protected override void OnMissmatched()
	{
		Debug.Log(".OnMissmatched");
		
		if (nlibAccountPostParameter.isWiFiNotFound())
		{
			BackGroundFrame.additive_state = new LLState_LoginError(LLState_LoginError.Viewtype.NETWORKERROR_NOTFOUNDWIFI);
		}
		
		// Marking the load done lets waiting code move on even though no request was sent.
		setLoaded(true);
	}

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param =  new Dictionary<string, object>();
		// uid and code must be set before the request is built, because both are trimmed here,
		// which strips spaces around entered text.
		param.Add("user_uid", uid.Trim());
		param.Add("code", code.Trim());
		param.Add("id_token", SingletonByMonoBehaviour<AndAppManager>.Instance.UserIdToken);
		param.Add("is_check", is_check);
		// These fields go through JoinParameter, and its result is what gets posted.
		return nlibAccountPostParameter.JoinParameter(param);
	}

	public override void OnLoad()
	{
		// The early return skips base.OnLoad, so on error only the error delegate runs.
		if ((int)data_status != 0 || response_container.result_code != 0)
		{
			// なんかエラー
			isError = true;
			OnErrorDelegete();
			return;
		}

		if (!isError) OnSucceedDelegete();
		base.OnLoad();
	}

	//	エラー画面の呼び出し
	public override void OnError(object message)
	{
		// When a server status is set, the error delegate replaces the base error handling; a zero
		// status falls back to the base.
		if ((int)data_status != 0)
		{
			// なんかエラー
			isError = true;
			OnErrorDelegete();
		}else{
			base.OnError(message);
		}
	}

	/// <summary>
	/// Both default to empty delegates, so invoking them works when a caller assigns none.
	/// </summary>
	public System.Action OnErrorDelegete = delegate(){};
	public System.Action OnSucceedDelegete = delegate(){};
}

public class JsonData_ConnectCodeEnd : LitJson.JsonData
{
}

[System.Serializable]
public class ConnectCodeEnd : ISetting
{
	public string gameuserId { get; set; }
}
