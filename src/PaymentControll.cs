/*
 * Runs in-app purchases. StartPayment asks InAppPurchaseManager to buy a product and shows a
 * waiting dialog, and the manager, pumped each frame from Update, reports back through the
 * IPaymentNotification methods. paymentInfo has callPaymentApi post the receipts to the server
 * through a request component. When that request loads, paymentFinishDelegate passes the result to
 * the caller's callback, finishes the store transactions and shows a result dialog. The flags
 * isStart, isResumeCheck and isProcessing block overlapping purchases; they are cleared by the
 * result dialog's OK, or by the cancel and deferred notices. Dialog text comes from Messages
 * through contentIdDic, and some notices are put off until those messages have loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



public class PaymentControll : MonoBehaviour, IPaymentNotification {

    // 年齢選択タイプ
    public enum SelectAge
    {
        none,       // 未選択
        under16,    // 16歳以下
        over16,     // 16歳以上
        over20,     // 20歳以上
    }

    //ダイアログ
    public enum DialogKey
    {
        start, resume, bought, boughtBonus, failed, cancel, complete, deferred
    }

    
    /// <summary>
    /// Delay that iapResumeCheckWait adds after the messages have loaded; StartPayment is refused
    /// until it has passed.
    /// </summary>
    const float WAIT_RESUME_SECONDS = 0.5f;


    //　IAPマネージャー
    private InAppPurchaseManager iapMng;
    // 通信データ
    private LoadJsons_PaymentBase paymentObj;

    //　フラグ
    private bool isStart;
    /// <summary>
    /// True from Awake until that start-up wait ends.
    /// </summary>
    private bool isResumeCheck;
    /// <summary>
    /// Set once receipts are being handled; later paymentInfo notices are ignored until
    /// closeAction, cancel or deferred clears it.
    /// </summary>
    private bool isProcessing;

    //　年齢
    private SelectAge selectedAge;
    //　購入商品
    private MstPaymentProduct.Data selectProduct;

    //　コールバック
    private Action<int,PaymentResult> completeAction;


    /// <summary>
    /// Its name selects the message set that getMessage reads and that the loaded checks wait for;
    /// when it is null those checks are skipped.
    /// </summary>
    public Transform messageTransform;


    //　ダイアログ文言
    public Dictionary<DialogKey,string> contentIdDic = new Dictionary<DialogKey, string>()
    {
        { DialogKey.start, "Purchase.StartPayment" },
        { DialogKey.resume, "Purchase.ResumePayment" },
        { DialogKey.bought, "Purchase.Bought" },
        { DialogKey.boughtBonus, "Purchase.BoughtBonus" },
        { DialogKey.failed, "Purchase.Failed" },
        { DialogKey.cancel, "Purchase.Cancel" },
        { DialogKey.complete, "Purchase.Complete" },
        { DialogKey.deferred, "Purchase.Deferred" },

    };

    //　エポック転送コールバック -----------------
    void IPaymentNotification.processing(InAppPurchaseManager manager, bool paymenting) {
    }

    /// <summary>
    /// Notices with null receipts, notices that arrive while processing and notices that arrive
    /// before the messages load all return here without changing anything.
    /// </summary>
    void IPaymentNotification.paymentInfo(InAppPurchaseManager manager, PaymentReceiptData[] receipts, string transactionIds) {
        //  決済情報を取得

        if (receipts == null) return;


        //  処理中のときはスルー
        if (isProcessing) return;

        if (messageTransform != null && !Messages.isLoaded(messageTransform.name)) {
            //　エポックからの情報が先に送られる場合があり、メッセージが読めない場合があるので、メッセージが読めないときは、読めるまで保留
            return;
        }

        // Receipts that arrive without a StartPayment from this component are handled as a resumed
        // purchase, and the server call waits for OK on the resume dialog. isProcessing is still
        // set at once, so repeated notices are ignored meanwhile.
        if (!isStart) {
            //　購入開始していない場合はresumeチェック
            showDialogOk(PaymentControll.DialogKey.resume , () => {
                openPaymentDialog();
                callPaymentApi(receipts, transactionIds, paymentFinishDelegate);
            });


        } else {
            callPaymentApi(receipts, transactionIds, paymentFinishDelegate);
        }

        //　処理中とする
        isProcessing = true;
    }

    bool IPaymentNotification.lastErrorInfo(InAppPurchaseManager manager , string[] lastErrorMessages , string[] lastErrorInvalidProductIds) {
        Debug.Log("Call : lastErrorInfo ----------------------------------");

        // A null or empty array, or any null or empty entry in it, counts as no information; the
        // product ids below are judged the same way.
        bool isNoMessage = false;
        if (lastErrorMessages == null) {
            isNoMessage = true;

        } else if(lastErrorMessages.Length <= 0 ) {
            isNoMessage = true;

        } else {
            foreach(var str in lastErrorMessages) {
                if (string.IsNullOrEmpty(str)) isNoMessage = true;
            }
        }

        bool isNoProductIds = false;
        if (lastErrorInvalidProductIds == null) {
            isNoProductIds = true;

        } else if(lastErrorInvalidProductIds.Length <= 0 ) {
            isNoProductIds = true;

        } else {
            foreach(var str in lastErrorInvalidProductIds) {
                if (string.IsNullOrEmpty(str)) isNoProductIds = true;
            }
        }

        //エラーメッセージと商品IDの情報なし
        if (isNoMessage && isNoProductIds) {
            // With neither kind of detail, the generic failure text is shown; its comma-separated
            // parts are used as title, body and button label.
            Debug.Log("lastErrorInfo : NoMessage & NoID --------------------------");

            // Returns false while the messages are not loaded; each path that shows a dialog
            // returns true.
            if (messageTransform != null && !Messages.isLoaded(messageTransform.name)) {
                //　エポックからの情報が先に送られる場合があり、メッセージが読めない場合があるので、メッセージが読めないときは、読めるまで保留
                return false;
            }
            
            string[] btnNameAndText = Messages.get(LocationEntityBase<Purchase>.getInstance().transform, "Purchase.Failed").Split(',');
            DialogController.setActive(btnNameAndText[0], btnNameAndText[1], new Dictionary<DialogController.selector, DialogController.Customize> { 
                { DialogController.selector.ok, new DialogController.Customize { text=btnNameAndText[2], action=() => DialogController.setActive(false)} },
            });

            return true;
        }

        //エラーメッセージあり
        if (!isNoMessage) {
            // Error messages take priority over invalid product ids, with each message on its own
            // line.
            string Message = string.Empty;
            foreach (string str in lastErrorMessages) Message += str + "\n";
            DialogController.setActive(new string[] { "確認", Message }, new Dictionary<DialogController.selector, DialogController.Customize> { 
                { DialogController.selector.ok, new DialogController.Customize { text="閉じる", action=() => DialogController.setActive(false)} } },  DialogRequestManager.Request.RequestType.message);

            return true;
        }


        //invalid product
        if (!isNoProductIds) {
            string Message = "商品情報が不正です。" + "\n" + "invalid product";
            DialogController.setActive(new string[] { "確認", Message }, new Dictionary<DialogController.selector, DialogController.Customize> { 
                { DialogController.selector.ok, new DialogController.Customize { text="閉じる", action=() => DialogController.setActive(false)} } },  DialogRequestManager.Request.RequestType.message);

            return true;
        }


        return true;
    }

    bool IPaymentNotification.lastCancelInfo(InAppPurchaseManager manager) {
        if (messageTransform != null && !Messages.isLoaded(messageTransform.name)) {
            //　エポックからの情報が先に送られる場合があり、メッセージが読めない場合があるので、メッセージが読めないときは、読めるまで保留
            return false;
        }

        // Both flags are cleared at once, without waiting for the dialog, so StartPayment is
        // accepted again.
        isStart = false;
        isProcessing = false;
        showDialogOk(PaymentControll.DialogKey.cancel, null);
        return true;
        
    }

    bool IPaymentNotification.lastDeferredInfo(InAppPurchaseManager manager) {
        // Unlike the cancel notice, this one does not check whether the messages are loaded.
        isStart = false;
        isProcessing = false;
        showDialogOk(PaymentControll.DialogKey.deferred, null);
        return true;
    }


    //　エポック転送コールバック -----------------

    //　処理中かどうか
    public bool IsProcessing { get { return isStart || isResumeCheck || isProcessing; } }


    //　年齢選択
    public SelectAge Age { get { return selectedAge; } set { selectedAge = value; } }
    //　can payment ?
    public bool IsEnablePayment {
        // Relies on iapMng, which Awake assigns.
        get { return iapMng.isEnablePayment() ; }
    }


    //　メッセージを設定する
    public void SetDialogContentId(DialogKey key, string contentId) {
        // Adds or replaces the content id that getMessage uses for key.
        contentIdDic[key]= contentId;
    }




    //　商品を購入する
    public bool StartPayment(MstPaymentProduct.Data data , System.Action<int,PaymentResult> callback) {
        
        // Refused while a purchase is under way, during the start-up wait and when the store
        // reports payments unavailable; in those cases the callback is not stored.
        if (isStart || isResumeCheck) return false;

        if (!iapMng.isEnablePayment()) return false;

        isStart = true;
        selectProduct = data;
        iapMng.setTestMode(false);
        if (!iapMng.startPayment(data.product_id)) {
            Debug.Log("startPayment failed");            
            return false;
        }

        openPaymentDialog();
        // The callback is stored only after the store has accepted the request.
        completeAction = callback;

        return true;
    }




    void Awake() {

        // Started before setInterface, so isResumeCheck is already true by the time notices can
        // arrive.
        StartCoroutine(iapResumeCheckWait());

        iapMng = InAppPurchaseManager.GetInstance();
        iapMng.setInterface(this);
    }

    void Update() {
        iapMng.Update();
    }

    void OnDestroy() {
    }



    //　ペイメントコールバックが、メッセージが読みこまれる前に呼ばれる場合があるので、リジュームチェックする前に一定時間待つ
    IEnumerator iapResumeCheckWait() {
        isResumeCheck = true;

        // Waits for the messages only when messageTransform is set.
        if (messageTransform != null) {
            while (!Messages.isLoaded(messageTransform.name)) yield return null;
        }

        yield return new WaitForSeconds( WAIT_RESUME_SECONDS );
        isResumeCheck = false;
    }



    void callPaymentApi(PaymentReceiptData[] receipts , string transactionIds , Action<LoadJsons_PaymentBase> _callback) {

        // Only one request component exists at a time; any earlier one is destroyed before a new
        // one is added.
        if (paymentObj != null) {
            Destroy(paymentObj);
            paymentObj = null;
        }

        paymentObj = gameObject.AddComponent<LoadJsons_PaymentGoogle>();
        paymentObj.receipt_data = receipts;
        paymentObj.transaction_ids = transactionIds;
        // Sent as the enum ordinal: none is 0, under16 1, over16 2 and over20 3.
        paymentObj.age_type = (int)selectedAge;

        // The queued callback receives paymentObj once the queued check finds isLoaded() true.
        QueboxCollection.createQueboxAndAddQue("callPaymentApi", () => paymentObj.isLoaded() , () => {
            _callback( paymentObj );

        });
    }
        
    void paymentFinishDelegate(LoadJsons_PaymentBase api) {

            // The caller's callback gets the API status and result before any transaction is
            // finished or any dialog is shown.
            PaymentResult result = api.getPaymentResult();
            // closeAction clears the flags, and it runs only when OK is pressed on the result
            // dialog.
            Action closeAction = () => {
                isStart = false;
                isProcessing = false;
            };
            if (completeAction != null) completeAction(api.DataStatus, result);

            //    完了シーケンス
            //　iapプラグインに完了したことを伝える
            bool flgTransactionFinished = false;
            if(result != null){
				if (result.paymentList != null) {
					foreach (PaymentResult.PaymentInfo element in result.paymentList) {
						// List entries are finished only when info is empty or equals
						// payment_processed; without a list, the single order_id is finished. One
						// successful finish is enough for the success dialogs.
						if (string.IsNullOrEmpty (element.info) || "payment_processed" == element.info) {
							if (finishTransaction (element.order_id)) {
								flgTransactionFinished = true;
							}
						}
					}
				} else {
					if (finishTransaction (result.order_id)) {
						flgTransactionFinished = true;
					}
				}
			}
            if (flgTransactionFinished) {
                if (selectProduct != null) {

                    // selectProduct is set only by StartPayment, so a resumed purchase skips the
                    // JPY revenue events and shows the complete dialog.
                    Debug.Log("purchase {0}:{1}:{2}", selectProduct.name, selectProduct.item_quantity, selectProduct.price);
                
                    	var adjEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
                    	adjEvent.setRevenue ((double)selectProduct.price, "JPY");
                    	com.adjust.sdk.Adjust.trackEvent(adjEvent);
						AsatPlugin.EventWithPrice ("purchase", "JPY", (double)selectProduct.price, 1);
                
                    //　ボーナスポイトを判定
                    int bonusPoint = 0;
					// The bonus comes from the list entry whose product id matches, with the last
					// match winning, or else from the result itself. A bonus of 0 shows bought;
					// for example, 100 shows boughtBonus with the product name and 100.
					if (result.paymentList != null) {
						foreach (PaymentResult.PaymentInfo element in result.paymentList) {
							if ( element.product_id != selectProduct.product_id ) continue;
							bonusPoint = element.bonusPaidPoint;
						}       
					} else {
						bonusPoint = result.bonusPaidPoint;
					}

                    if (bonusPoint == 0) 
                        showDialogOk(DialogKey.bought , closeAction , selectProduct.name);
                    else
                        showDialogOk(DialogKey.boughtBonus , closeAction , selectProduct.name , bonusPoint);

                } else {
                    showDialogOk(DialogKey.complete , closeAction);
                }


            }else  showDialogOk(DialogKey.failed , closeAction);
        }

            bool finishTransaction(string transactionId) {

            bool isSuccess = true;
            // Returns the manager's success flag after logging it with the id.
            isSuccess = iapMng.finishPayment(transactionId);

            if (isSuccess) Debug.Log("Finish OK:{0}", transactionId);
            else Debug.Log("Finish NG:{0}",transactionId);

            return isSuccess;
        }




        string getMessage(DialogKey key , params object[] param )  {
            string messageId;
            string message = string.Empty;
            // A key missing from contentIdDic gives an empty string.
            if (contentIdDic.TryGetValue(key, out messageId)) {
                message = Messages.get(messageTransform, messageId, param);
            }

            return message;
        }


        void openPaymentDialog() {
			string msg = getMessage (DialogKey.start);
			// The message is split on commas into the fields of the waiting dialog.
			DialogController.setActive (msg.Split (','), DialogRequestManager.Request.RequestType.waiting);
        }

        void closePaymentDialog() {
            DialogController.setActive(false);
        }

        void showDialogOk(DialogKey key , Action actionOk , params object[] param) {

            string message = getMessage(key , param);
            // An empty message shows no dialog and never calls actionOk, so anything that actionOk
            // would reset is left as it is.
            if (!string.IsNullOrEmpty(message)) {
                DialogController.setActive(message.Split(','), () => {
                    if (actionOk != null) actionOk();
                    DialogController.setActive(false);
                });
            }

        }

}
