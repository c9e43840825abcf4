using UnityEngine;

/// <summary>
/// Error-dialog state. The dialog kind is fixed when the state is built and is read only when the
/// callback runs.
/// </summary>
public class LLState_LoginError : LLState_Base<ErrorLocation>
{
	#region 列挙 

	/// <summary>
	/// エラーダイアログ種類
	/// </summary>
	public enum Viewtype
	{
		LOGINERROR,									// ログインエラー
		NETWORKERROR,								// 通信エラー（一般）
		NETWORKERROR_NOTFOUNDWIFI,					// 通信エラー（WIFI未接続）
		BACKUPID_NOTFOUND							// バックアップIDが見つからなかった
	}

	#endregion 列挙

	#region メンバ変数

	/// <summary>エラーダイアログ種類</summary>
	public Viewtype	view_type;

	#endregion メンバ変数


	#region コールバック

	/// <summary>
	/// Without an argument, view_type keeps the enum default, the first member LOGINERROR.
	/// </summary>
	public LLState_LoginError ()
		{
		}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public LLState_LoginError(Viewtype type)
	{
		//初期化開始
		view_type = type;
	}

	/// <summary>
	/// State実行
	/// </summary>
	public override void Execute()
	{
		//ダイアログを開く
		callback += () =>
		{
			// This is added to the callback rather than run here, so base.Execute decides when the
			// dialog opens.
			var location = LocationEntityBase<ErrorLocation>.getInstance();
			location.createDialog(view_type);
		};

		//後処理
		base.Execute();
	}
	
	#endregion コールバック
}
