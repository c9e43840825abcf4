/*
 * Runs the same login request as LoadJsons_LoginCheckparams, but reports each outcome through
 * optional callbacks set by the caller: OnErrorAction, OnLoadAction and OnMissmatchedAction. It
 * hides the loading dialog and registers its data type in the shared HiddenLoadingList before
 * sending. It has no server status handling of its own. The skip rule, the network and account
 * gate, the error view for a missing network and the account activation all follow the other login
 * loader.
 */
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 0.アカウントの有無を起動時に確認
/// 外部DB
/// </summary>
public class LoadJsons_LoginForGetResourceDl : ILoadJsonUserNlib<JsonData_LoginForGetResourceDl, LoginCheckparams>
{
	/// <summary> ローカルデータ切り替え </summary>
	public NlibAccountPostParameter nlibAccountPostParameter = new NlibAccountPostParameter();
	/// <summary>ロードエラー </summary>
	public Action OnErrorAction;
	/// <summary>ロード完了</summary>
	public Action OnLoadAction;
	/// <summary>通信が行われなかったとき</summary>
	public Action OnMissmatchedAction;

	public override bool isFastLoad() { return true; }

	/// <summary> ロード開始 </summary>
	public override void Load()
	{
		//GameFrameからGameDataが来るときがある
		if (Account.isAccount == false || Account.isLogin == true)
		{
			Debug.Log(
				"<color=#999999>...cache @LoadJsons_LoginForGetResourceDl / Account.isAccount {0}| Account.isLogin {1}</color>",
				new object[] { Account.isAccount, Account.isLogin }
			);
			// The skipped path still goes through OnLoad, so OnLoadAction fires even when no
			// request is sent.
			setStarted();
			OnLoad();
			return;//通信を行わない
		}
		Debug.Log("<color=#ffffff>...load @LoadJsons_LoginForGetResourceDl</color>");

		//まずはダウンロード前に必要なので，全てが終わったはローディング完了
		if (ILoadStreamingAssets.HiddenLoadingList.Contains(typeof(JsonData_LoginForGetResourceDl)) == false)
		{
			ILoadStreamingAssets.HiddenLoadingList.Add(typeof(JsonData_LoginForGetResourceDl));
		}
		Account.clearSession();
		base.Load();
	}

	protected override bool isLoadingDialogView() { return false; }


	/// <summary> ロードエラー </summary>
	public override void OnError(object message)
	{
		Debug.LogWarning("OnError of LoadJsons_LoginForGetResourceDl\n{0}", new object[] { message });
		// The caller's callback runs before the base error handling.
		if (OnErrorAction != null) { OnErrorAction(); }
		base.OnError(message);
	}


	/// <summary>
	/// 通信前処理で無事故検査時に使用
	/// true  => 通信を行える
	/// false => 通信を行えない
	/// </summary>
	protected override bool accessCheck()
	{
		return nlibAccountPostParameter.isWiFiNotFound() == false && Account.isAccount;
	}
	/// <summary> 通信を行えない場合 </summary>
	protected override void OnMissmatched()
	{
		Debug.Log("OnMissmatched");

		// The callback runs before the error view is chosen and before the load is marked
		// finished.
		if (OnMissmatchedAction != null) {OnMissmatchedAction();}

		if (nlibAccountPostParameter.isWiFiNotFound())
		{
			BackGroundFrame.additive_state = new LLState_LoginError(LLState_LoginError.Viewtype.NETWORKERROR_NOTFOUNDWIFI);
		}
		setLoaded(true);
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
		Account.Activate(val as LoginCheckparams);
		base.setParamExtension(ref val);
	}

	/// <summary> ロード完了 </summary>
	public override void OnLoad()
	{
		// OnLoadAction runs before base.OnLoad, on both the skipped and the completed path.
		if (OnLoadAction != null) { OnLoadAction(); }
		base.OnLoad();
	}
}
