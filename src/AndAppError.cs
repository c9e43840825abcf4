/*
 * Turns AndApp error information into player-facing results. Each handler looks up a localized
 * message by the error's message key and code, then splits it on commas. toTitle and toReboot show
 * a one-button dialog whose press sends the game back to the boot state or reboots the app.
 * toPurchaseError only queues the text as a purchase error. AndAppErrorInfo carries the key, the
 * category and the handler to run.
 */
using System;
using System.Collections.Generic;

using UnityEngine;



/**
@brief jpn: あんどあっぷのエラー情報処理
*/
public static class AndAppError
{
    /**
    @brief jpn: スタイトルに画面遷移
    */
    static public void toTitle(int code, AndAppErrorInfo info)
    {
        // The looked-up text must hold at least three comma-separated fields: the first two become
        // the dialog text and the third labels the button.
        var texts = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, info.message, code).Split(',');

        var dic = new Dictionary<DialogController.selector, DialogController.Customize>
        {
			{
				(DialogController.selector)2,
				new DialogController.Customize
				{
				text = texts[2],
				action = delegate
				{
					DialogController.setActive(false, null);
					BackGroundFrame.next_state = new LLState_BootFrame(true);
				}
				}
			}
		};

        DialogController.setActive(new string[2] { texts[0], texts[1] }, dic, DialogRequestManager.Request.RequestType.message);
    }

    /**
    @brief jpn: アプリ再起動
    */
    static public void toReboot(int code, AndAppErrorInfo info)
    {
        var texts = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, info.message, code).Split(',');

        var dic = new Dictionary<DialogController.selector, DialogController.Customize>
        {
			{
				(DialogController.selector)2,
				new DialogController.Customize
				{
				text = texts[2],
				action = delegate
				{
					DialogController.setActive(false, null);
					LoaderSetting.SkipAwakePrefab = false;
					OnBoot.instance.Reboot(null);
				}
				}
			}
		};

        DialogController.setActive(new string[2] { texts[0], texts[1] }, dic, DialogRequestManager.Request.RequestType.message);
    }

	/**
    @brief jpn: 購入時のエラー情報処理
    */
	static public void toPurchaseError(int code, AndAppErrorInfo info)
	{
		var msg = Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform, info.message, code).Split(',');
		// Only the first comma field is used, and no dialog is shown here.
		SingletonByMonoBehaviour<AndAppManager>.Instance.AddPurchaseErrorMsg(msg[0]);
	}
}
/**
@brief jpn: あんどあっぷのエラー情報クラス
*/
public class AndAppErrorInfo
{
	public enum ErrorType{
		all = 0, init, purchase, userId
	}
	public string message;
    public ErrorType err_type;
    /// <summary>
    /// Takes the same parameters as toTitle, toReboot and toPurchaseError: the error code and this
    /// info.
    /// </summary>
    public Action<int, AndAppErrorInfo> action;
}
