/*
 * Holds the recovery handlers run when a load fails, each one an Action taking the failing load's
 * ILoadStreamInfo. Most handlers first call setError, which logs a warning and appends an
 * ActionType to info.From.RecoverActions and stores its name in info.From.error. They then fetch a
 * message by key from Messages, split it on commas into title, body and button labels, and show a
 * DialogController dialog. The buttons lead back to a boot frame, to a Reload of the failing
 * loader through toRetry, to the app store, to a web page or to a full account reset and reboot.
 * Some handlers call themselves again from a button so the dialog reappears.
 */
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// RecoverActions
/// </summary>
public static class LoadRecoverActions
{
	/// <summary>
	/// アクションタイプ
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// setError records these values both in the RecoverActions list and, through ToString, as
		/// the error text.
		/// </summary>
		toError,//汎用エラー。タイトル時だとタイトルに戻る。
		noAction,
		toTitle,
		toVersionUp,
		toLogin,
		toRetry,
		toMaintenance,
	}

	/// <summary>
	/// エラーとして終了
	/// </summary>
	public static Action<ILoadStreamInfo> toError = (info) =>
	{
		// エラー発生
		setError(info, ActionType.toError);
		// The message needs at least three comma-separated parts, where index 0 is the title, 1
		// the body and 2 the OK label. A comma inside the text itself would shift every later
		// part.
		string[] message = Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toError",
			getparam(info)
		).Split(',');
		
		// メッセージセット
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
				BackGroundFrame.next_state = new LLState_BootFrame(boot: true);
			}
		});
		// エラーダイアログ
		DialogController.setActive(new string[] { message[0], message[1] }, dic);
	};

	/// <summary>
	/// エラー内容を参照する
	/// </summary>
	public static Action<ILoadStreamInfo> noAction = (info) =>
	{
		// エラー内容を参照する
		setError(info, ActionType.noAction);
		// エラー保存をクリア
		info.From.error = null;
		// The entry setError just added is cleared again together with the error text, so only the
		// logged warning is left behind.
		info.From.RecoverActions.Clear();
	};

	/// <summary>
	/// ストアへ誘導
	/// </summary>
	public static Action<ILoadStreamInfo> toVersionUp = (info) =>
	{
		// エラー発生
		setError(info, ActionType.toVersionUp);
		string[] message = Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toVersionUp",
			getparam(info)
		).Split(',');
		// メッセージセット
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				// After opening the store page, the handler calls itself again, so the dialog
				// comes back and another toVersionUp entry is appended to RecoverActions each
				// time.
				PluginInterface.LaunchAppStore(LoaderSetting.instance.android_bundleIdentifier);
				DialogController.setActive(false);
				toVersionUp(info);
			}
		});
		// エラーダイアログ
		DialogController.setActive(new string[] { message[0], message[1] }, dic);
	};

	/// <summary>
	/// タイトルに戻る
	/// </summary>
	public static Action<ILoadStreamInfo> toTitle = (info) =>
	{
		// エラー発生
		setError(info, ActionType.toTitle);
		string[] message = Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toTitle",
			getparam(info)
		).Split(',');
		// メッセージセット
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		// This dialog needs four message parts, because yes retries the load through toRetry and
		// no returns to a boot frame using message[3] as its label.
		dic.Add(DialogController.selector.yes, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
				toRetry(info);
			}
		});
		dic.Add(DialogController.selector.no, new DialogController.Customize()
		{
			text = message[3],
			action = () =>
			{
				DialogController.setActive(false);
				BackGroundFrame.next_state = new LLState_BootFrame(boot: true);
			}
		});
		DialogController.setActive(new string[] { message[0], message[1] }, dic);
	};

	/// <summary>
	/// ログインへ戻る
	/// </summary>
	public static Action<ILoadStreamInfo> toLogin = (info) =>
	{
		// エラー発生
		setError(info, ActionType.toLogin);
		// The action is built and then invoked at once.
		Action action = () =>
		{
			// The session is cleared before either branch runs, so the retried or reloaded login
			// starts without it.
			Account.clearSession();
			// When the failing loader is the login check itself, it is reloaded in place. The
			// retry is recorded before the reload.
			if (info.From.GetType() == typeof(LoadJsons_LoginCheckparams))
			{
				toRetry(info);
			}
			else
			{
				// The login check is shown as an additive state. When it finishes, execute_action
				// removes it, retries the failed load and releases the wait flag.
				LLState_LoginCheck state = new LLState_LoginCheck(true);
				state.execute_action = () =>
				{
					//追加機能でとっておいたものを削除して
					LocationEntityBase<LoginCheck>.RemoveLocation(state);
					toRetry(info);
					LoadBase.isWaiting(false, info.GetHashCode());
				};
				// The wait flag is keyed by info.GetHashCode(), and the release in execute_action
				// has to use the same key.
				LoadBase.isWaiting(true, info.GetHashCode());

				// 情報をとるフレームを出す。
				BackGroundFrame.additive_state = state;
			}
		};
		action();
	};

	/// <summary>
	/// リトライのみ
	/// </summary>
	public static Action<ILoadStreamInfo> toRetry = (info) =>
	{
		// エラー発生
		setError(info, ActionType.toRetry);
		// The entry is recorded before Reload, so RecoverActions already holds toRetry while the
		// reload runs.
		info.From.Reload();
	};

	/// <summary>
	/// メンテナンスへ
	/// </summary>
	public static Action<ILoadStreamInfo> toMaintenance = (info) =>
	{
		// エラー発生
		if (SingletonByMonoBehaviour<BattleSystemManager>.HasInstance() && PhotonController.IsOnline)
		{
			// An online battle connection is dropped before the maintenance dialog is shown.
			PhotonController.Instance.DisconnectServer();
		}
		setError(info, ActionType.toMaintenance);
		string[] message = Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toMaintenance",
			getparam(info)
		).Split(',');
		// メッセージセット
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.yes, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				// A fifth message part turns yes into opening a web page. A part containing ".htm"
				// is appended to the S3 base from urltarget_instance, so "x.html" becomes S3
				// followed by "x.html", and any other value is used as given. When the page
				// state's AddCallback runs, it calls toMaintenance again. Without a fifth part,
				// yes retries the load.
				if (message.Length >= 5)
				{
					BannerList b = new BannerList();
					if (message[4].Contains(".htm"))
					{
						b.SubCategory = String.Format("{0}{1}", LoaderSetting_Method.urltarget_instance.S3,
							message[4]);
					}
					else
					{
						b.SubCategory = message[4];
					}
					LLState_WebPageBanner state = new LLState_WebPageBanner(b, false);
					state.AddCallback = () =>
					{
						toMaintenance(info);
					};
					BackGroundFrame.additive_state = state;
					DialogController.setActive(false);
				}
				else
				{
					DialogController.setActive(false);
					toRetry(info);
				}
			}
		});
		dic.Add(DialogController.selector.no, new DialogController.Customize()
		{
			text = message[3],
			action = () =>
			{
				DialogController.setActive(false);
				BackGroundFrame.next_state = new LLState_BootFrame(boot: true);
			}
		});
		DialogController.setActive(new string[] { message[0], message[1] }, dic);
	};

	/// <summary>
	/// アカウントリセット
	/// </summary>
	public static Action<ILoadStreamInfo> toResetAccount = (info) =>
	{
		// setError is not called here, and the whole split message, button labels included, is
		// passed to the dialog instead of only the first two parts. Yes deletes the local accounts
		// and reboots, handing Reboot a callback that runs the continuation at once.
		string[] message = getMessageNoaccount(getparam(info));
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.yes, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
				// localのアカウントは抹消
				Account.DeleteAll();
				// 強制リロード
				OnBoot b = UnityEngine.Object.FindObjectOfType<OnBoot>();
				b.Reboot((exec) => { exec(); });
			}
		});
		dic.Add(DialogController.selector.no, new DialogController.Customize()
		{
			text = message[3],
			action = () =>
			{
				DialogController.setActive(false);
				BackGroundFrame.next_state = new LLState_BootFrame(boot: true);
			}
		});
		DialogController.setActive(message, dic);
	};

	/// <summary>
	/// 引き継ぎを完了しているユーザ
	/// </summary>
	public static Action<ILoadStreamInfo> toResetAccountOnTakeoverd = (info) =>
	{
		string[] message = getMessageAlreadyTakeover(getparam(info));
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
				// The order is to delete three save files, clear the asset bundle cache and the
				// saved ABSettingFormat list, and then wipe the accounts before rebooting.
				SaveGame save = LocationDefault<BackGroundFrame>.getSaveInstance();
				// 指定したファイルを消す
				save.Delete<Savedata_OtherIdIssued>();
				save.Delete<Savedata_OtherSettings>();
				save.Delete<Savedata_OtherTwitter>();
				AssetBundleCacheIO.ClearNow(true);
				SaveGameList<ABSettingFormat, ABSettingSaveJsonData>.Delete();
				
				// localのアカウントは抹消
				Account.DeleteAll();
				// 強制リロード
				OnBoot b = UnityEngine.Object.FindObjectOfType<OnBoot>();
				b.Reboot((exec) => { exec(); });
			}
		});
		DialogController.setActive(message, dic);
	};

	/// <summary>
	/// 引き継ぎが必要なユーザ
	/// </summary>
	public static Action<ILoadStreamInfo> toNeedTakeOver = (info) =>
	{
		// This has the same reset as toResetAccount but offers only an OK button, so the user has
		// no way to decline.
		string[] message = getMessagetoNeedTakeOver(getparam(info));
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
				// localのアカウントは抹消
				Account.DeleteAll();
				// 強制リロード
				OnBoot b = UnityEngine.Object.FindObjectOfType<OnBoot>();
				b.Reboot((exec) => { exec(); });
			}
		});
		DialogController.setActive(message, dic);
	};

	/// <summary>
	/// 同一のバックアップアカウントです。
	/// </summary>
	public static Action<ILoadStreamInfo> toSameBackupAccount = (info) =>
	{
		// OK only closes the dialog, with no error recorded and no state changed.
		string[] message = getMessagetoSameBackupAccount(getparam(info));
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
			}
		});
		DialogController.setActive(message, dic);
	};

	/// <summary>
	/// アカウント停止
	/// </summary>
	public static Action<ILoadStreamInfo> toAccountStop = (info) =>
	{
		// Any open dialog is closed first, whichever kind it is, so the account-stop dialog
		// replaces it.
		if (DialogController.IsActiveMyDialog)
		{
			DialogController.setActive(false);
		}
		else if (DialogController.IsActiveDialog)
		{
			DialogController.setActive(false);
		}
		
		
		// エラー発生
		setError(info, ActionType.toTitle);
		string[] message = Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toAccountStop",
			getparam(info)
		).Split(',');
		// メッセージセット
		var dic = new Dictionary<DialogController.selector, DialogController.Customize>();
		dic.Add(DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				// The only button quits the application.
				UnityEngine.Application.Quit();
			}
		});
        DialogController.setActive(message, dic);
	};

	/// <summary>
	/// マイページ遷移とか慌てて押してのログアウト、アカウント・ステータス更新で引っかかる
	/// </summary>
	public static Action< ILoadStreamInfo > toOtherLogin = ( info ) =>
	{
		// toOtherLogin and toBattleOtherLogin differ only in the message key they pass to
		// toErrorText.
		toErrorText( info, "RecoverActions.toOtherLogin" );
	};

	public static Action< ILoadStreamInfo > toBattleOtherLogin = ( info ) =>
	{
		toErrorText( info, "RecoverActions.toBattleOtherLogin" );
	};

	/// <summary>
	/// エラーとして表示する
	/// </summary>
	static void toErrorText( ILoadStreamInfo info, string message_id )
	{
		// エラー発生
		setError( info, ActionType.toError );
		// Unlike toError, no getparam values are passed, so the message receives no result codes.
		string[] message = Messages.get
		(
			LocationEntityBase< BackGroundFrame >.getInstance().transform,
			message_id
		).Split( ',' );

		// メッセージセット
		var dic = new Dictionary< DialogController.selector, DialogController.Customize >();
		dic.Add( DialogController.selector.ok, new DialogController.Customize()
		{
			text = message[2],
			action = () =>
			{
				DialogController.setActive(false);
				BackGroundFrame.next_state = new LLState_BootFrame(boot: true);
			}
		});
		// エラーダイアログ
		DialogController.setActive( new string[] { message[0], message[1] }, dic );
	}

	/// <summary>
	/// セットエラー
	/// </summary>
	private static void setError(ILoadStreamInfo info, ActionType t)
	{
		// With a null info the handler only logs. A non-null info must have a non-null From, or
		// the calls that follow throw.
		Debug.LogWarning("RecoverActions: {0}   {1}", t.ToString(), null == info ? "null" : info.From.GetType().ToString());
		if (null != info)
		{
			info.From.RecoverActions.Add(t);
			info.From.error = t.ToString();
		}
	}

	/// <summary>
	/// パラメータを取得
	/// </summary>
	private static object[] getparam(ILoadStreamInfo info)
	{
		// Supplies three message arguments, which are result_code, data_status and the errorInfo
		// code. A null info gives three nulls, a null From gives 0 for the first two, and a null
		// errorInfo gives null for the third.
		return null == info ? new object[3] : new object[]
		{
			(null == info.From ? 0 : info.From.response_container.result_code),
			(null == info.From ? 0 : info.From.response_container.data_status),
			(null == info.errorInfo ? null : info.errorInfo.code),
		};
	}

	/// <summary>
	/// A null argument list becomes an empty array. Every caller in this class passes the result of
	/// getparam.
	/// </summary>
	private static string[] getMessageNoaccount(object[] obj = null)
	{
		return Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toResetAccount",
			obj ?? new object[] { }
		).Split(',');
	}

	private static string[] getMessageAlreadyTakeover(object[] obj = null)
	{
		return Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toResetAccountOnTakeoverd",
			obj ?? new object[] { }
		).Split(',');
	}

	private static string[] getMessagetoNeedTakeOver(object[] obj = null)
	{
		return Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toNeedTakeOver",
			obj ?? new object[] { }
		).Split(',');
	}

	/// <summary>
	/// 同一のバックアップアカウントです。
	/// </summary>
	private static string[] getMessagetoSameBackupAccount(object[] obj = null)
	{
		return Messages.get
		(
			LocationEntityBase<BackGroundFrame>.getInstance().transform,
			"RecoverActions.toSameBackupAccount",
			obj ?? new object[] { }
		).Split(',');
	}
}
