/*
 * Sends the quest start request built from the public fields and reports failures in a dialog.
 * OnError reads the server result code and chooses between three paths: a retry or back dialog
 * when the code is 0, the base handling during the tutorial, and otherwise a single OK dialog that
 * passes the code to the close action set by setCloseAction. Defined codes keep their value, and
 * any other number is reset to none. getQuestStartResult later reads the first stored
 * QuestStartResult.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// クエスト開始情報
/// </summary>
public class LoadJsons_QuestStart : ILoadJsonUserNlib<JsonData_QuestStart, QuestStartResult> {
	/// <summary>
	/// Set only in OnError; before any error it holds the default 0, which is none.
	/// </summary>
	private errorcode ErrorcodeResult;

    /// <summary>
    /// マップID
    /// </summary>
    public int map_id;
    /// <summary>
    /// パートID
    /// </summary>
    public int part_id;
    /// <summary>
    /// クエストID
    /// </summary>
    public int quest_id; //クエストID
    /// <summary>
    /// デッキID
    /// </summary>
    public int deck_id;

    /// <summary>
    /// ヘルパーモンスターID
    /// </summary>
    public List<string> helper_ids = new List<string>(); //ヘルパーモンスターID

    /// <summary>
    /// 重複起動防止ID(端末内でランダム決定される為未入力時はエラー)
    /// </summary>
    public string unique_id;
    /// <summary>
    /// クエサブ使用量
    /// </summary>
    public int use_point;
    /// <summary>
    /// 付与コンボ
    /// </summary>
    public string combo;

    public System.Action<int> mCloseAction;
    public void setCloseAction(System.Action<int> aAct)
    {
        mCloseAction = aAct;
    }

    public override string getMyApiName() {
        return ApiTarget.Name.StartQuest.ToString();
    }
    protected override Dictionary<string, object> getNlibPostParameter() {
        Dictionary<string, object> set_param = new Dictionary<string, object>();
        set_param.Add("map_id", map_id);
        set_param.Add("part_id", part_id);
        set_param.Add("quest_id", quest_id);
        set_param.Add("deck_id", deck_id);
        // Helper ids are joined with '*', so ["12", "34"] is sent as "12*34" and an empty list as
        // an empty string.
        set_param.Add("helper_ids",string.Join("*",helper_ids.ToArray()));
        set_param.Add("unique_id", unique_id);
        set_param.Add("use_point", use_point);
        set_param.Add("combo", combo);
        return set_param;
    }

    /// <summary>
    /// 通信結果
    /// </summary>
    public static QuestStartResult getQuestStartResult() {
        Dictionary<string, QuestStartResult> result = ILoadJsonUserNlib<JsonData_QuestStart, QuestStartResult>.GetInstance().GetAll(true);
        // Null or empty results give null; otherwise the first entry is returned, with no
        // particular key chosen.
        return result == null || result.Count() <= 0 ? (QuestStartResult)null : result.First().Value;
    }
    /// <summary>
	/// エラーコードで表示するメッセージを選択
	/// </summary>
	/// <returns>The message.</returns>
	/// <param name="code">Code.</param>
	private string[] getMessage(errorcode code,object[] obj = null)
    {
        if (obj == null) obj = new object[0];
        // The key uses the enum's ToString, so none gives "...getMessage.none"; the text is split
        // on commas, and callers read parts 0–2 or 0–3, so the message needs at least that many
        // comma-separated parts.
        return Messages.get(BackGroundFrame.getInstance().transform, string.Format("LoadJsons_QuestStart.getMessage.{0}", code), obj).Split(',');
    }
    /// <summary>
    /// Load this instance.
    /// </summary>
    public override void Load() {
        base.Load();
    }
    /// <summary>
    /// エラー表示
    /// </summary>
    public void onDialogSub()
    {
        //エラーメッセージリスト
        string[] msg = getMessage(ErrorcodeResult, new object[] { response_container.result_code, response_container.data_status });
        
            // Title and body come from parts 0 and 1 and the OK label from part 2; pressing OK
            // closes the dialog and, when a close action was set, passes it the error code as an
            // int.
            DialogController.setActive(new string[] { msg[0], msg[1] }, new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>
            {
                {
                    DialogController.selector.ok,
                    new DialogController.Customize
                    {
                        text = msg[2],
                        action = () =>
                        {
                            DialogController.setActive(false,null);
                            if(mCloseAction!=null)mCloseAction((int)ErrorcodeResult);
                        }
                    }
                },

            }
            , DialogRequestManager.Request.RequestType.message);
        
        // Marks the load as finished right after the dialog is shown, without waiting for the
        // player to press OK.
        setLoaded(true);
        return;
    }
    /// <summary>
    /// 有効なエラーコードが無い場合のエラー表示
    /// </summary>
    private void onDefaultError(errorcode code,object message)
    {
        Debug.LogWarning("OnError : \n{0}", message);
        //エラーメッセージリスト
        string[] msg = getMessage(code, new object[] { response_container.result_code, response_container.data_status });
        // Debug builds with a load debug level above 0 add the raw error text to the body.
        if (Debug.isDebugBuild && LoaderSetting.instance.Debug_LoadPrefab_Level > 0) {
            msg[1] = string.Format("{0}\n\n---------debug-------\n{1}", msg[1], message);
        }
        DialogController.setActive(new string[] {msg[0],msg[1]},new System.Collections.Generic.Dictionary<DialogController.selector, DialogController.Customize>
        {
            //リトライ
            {
                DialogController.selector.yes,
                new DialogController.Customize
                {
                    text = msg[2],
                    action = ()=>
                    {
                        DialogController.setActive(false,null);
                        // Yes (part 2 label) closes the dialog and sends the same request again
                        // through Reload.
                        Reload();
                    }
                }
            },
            //戻る
            {
                DialogController.selector.no,
                new DialogController.Customize
                {
                    text = msg[3],
                    action = ()=>
                    {
                        DialogController.setActive(false,null);
                        // No (part 3 label) closes the dialog and sets the next background state
                        // to a new LLState_BootFrame.
                        BackGroundFrame.next_state = new LLState_BootFrame(true);
                    }
                }
            }
        }
        , DialogRequestManager.Request.RequestType.message);
        // The raw message is kept in error and the load is marked finished, whichever button is
        // chosen later.
        error = message;
        setLoaded(true);
    }
    /// <summary>
    /// Raises the error event.
    /// </summary>
    /// <param name="message">Message.</param>
    public override void OnError(object message) {
        Debug.Log("OnError ..{0}\n  (errorcode) response_container.result_code: {1}", message, (errorcode)response_container.result_code);
        // The server result code is cast to the enum even when no member has that value.
        ErrorcodeResult = (errorcode)response_container.result_code;
        int cnum = 0;
        //通常
        if (ErrorcodeResult.Equals(errorcode.none)) 
        {
            onDefaultError(ErrorcodeResult, message);
            return;
        }
        //チュートリアルはエラーダイアログ表示を行わず、メインのみ
        else if (Account.IsTutorial)
        {
            base.OnError(message);
            return;
        }
        else if (int.TryParse(ErrorcodeResult.ToString(), out cnum))
        {
            //未定義のエラーコードは共通扱いにする
            ErrorcodeResult = errorcode.none;
        }

        onDialogSub();

        Debug.LogWarning("www.error : {0}", message);
    }
    /// <summary>
    /// エラー有無
    /// </summary>
    public bool isError()
    {
        // False both before any error and after an undefined code was reset to none in OnError.
        return !(ErrorcodeResult==LoadJsons_QuestStart.errorcode.none);
    }

    /// <summary>
    /// データステータス判定
    /// </summary>
    public override void OnDataStatus(int status) {
        base.OnDataStatus(status);
    }

    /// <summary>
    /// Raises the load event.
    /// </summary>
    public override void OnLoad() {
        base.OnLoad();
    }

    /// <summary>
	/// エラーコード
	/// </summary>
	private enum errorcode {
        none = 0,

        //ゲーム内登録値
        onLock = 160003,
        onStamina = 160004,
        onError = 169994,
        onNodata = 169995,
        onNomaster = 169996,
        onMissing = 169998,
        onUpdateerror = 169999,
    }
}
