/*
 * Wraps the native PaymentPlugin as a singleton and relays its state to a single
 * IPaymentNotification callback. Setup comes first, then Update is polled each frame. While a
 * purchase is in progress it reports processing. Otherwise it reports completed receipts, then
 * deferred, cancel and error states, in that order. A pending state is cleared only when its
 * callback returns true, so returning false makes the same state be reported again on the next
 * poll. startPayment, requestProductDetails and finishPayment refuse to act while a purchase is
 * processing, and Destruct releases the plugin manager.
 */
using System;

/*
 * InAppPurchase管理クラス
 */
public class InAppPurchaseManager : Singleton<InAppPurchaseManager> {
	/// <summary>
	/// Set through setInterface. While it is null, Update polls nothing.
	/// </summary>
	private IPaymentNotification _paymentInterface;		// 決済プロシージャ
	// コンストラクタ
	public InAppPurchaseManager() {
	}

	///////////////////////////////////////////////////////////////////////////////////////////
	// 公開プロシージャ
	///////////////////////////////////////////////////////////////////////////////////////////
	// 初期化処理
	public void Setup(int gameId, string base64EncodedPublicKey) {
		PaymentPlugin.Initialize(gameId, base64EncodedPublicKey, null);
		PaymentPlugin.SetupInAppPurchaseManager();
	}

	// 更新処理　Updateから呼び出す
	public void Update() {
		// Without a callback nothing is read or cleared, and a log line is written on every call.
		if (_paymentInterface == null) {
			// 決済プロシージャが設定されていない場合は処理しない
			Debug.Log("_paymentInterface is NULL ------------------------------------------------------------");
			return;
		}
		// 決済処理中判定
		if (PaymentPlugin.IsPurchaseProcessing()) {
			Debug.Log("PaymentPlugin.IsPurchaseProcessing ------------------------------------------------------------");
			// 決済処理中
			_paymentInterface.processing(this, PaymentPlugin.IsPaymenting());
		}
		// 決済処理中じゃない場合
		else {
			// 決済済みのトランザクションがある場合
			int transactionCount = PaymentPlugin.GetTransactionCount();
			if (0 < transactionCount) {
				// 支払い情報プロシージャーをコール
				int receiptListSize = PaymentPlugin.GetReceiptListSize();
				// receiptInfos stays null rather than an empty array when the receipt list is
				// empty, so paymentInfo can receive null even though transactionCount is positive.
				PaymentReceiptData[] receiptInfos = null;
				if (0 < receiptListSize) {
					receiptInfos = new PaymentReceiptData[receiptListSize];
					for (int i = 0; i < receiptListSize; i++) {
						receiptInfos[i] = new PaymentReceiptData(
							PaymentPlugin.GetReceiptListAtIndex_TransactionId(i),
							PaymentPlugin.GetReceiptListAtIndex_ReceiptStr(i));
					}
				}
				// Nothing here removes these transactions, so paymentInfo is called on every poll
				// while the count stays positive. finishPayment is the call here that passes a
				// transaction id on to FinishTransaction.
				_paymentInterface.paymentInfo(this, receiptInfos, PaymentPlugin.GetTransactionIds());
			}

			// 保留
			if (isLastDeferred()) {
				// The deferred, cancel and error checks all run in the same poll, so one frame can
				// report all three.
				if (_paymentInterface.lastDeferredInfo(this)) {			
					// 最後のプロシージャを枯らす
					clearLastDeferred();
				}
			}

			// キャンセル
			if (isLastCancel()) {
				if (_paymentInterface.lastCancelInfo(this)) {
					// 最後のプロシージャを枯らす
					clearLastCancel();
				}
			}

			// 失敗
			if (isLastError()) {
				// エラー情報プロシージャをコール
				int lastErrorTransactionListSize = PaymentPlugin.GetLastErrorTransactionListSize();
				// Each id array is left null when its list size is zero, so lastErrorInfo may
				// receive null for either or both.
				string[] lastErrorTransactionIds = null;
				int i;
				if (0 < lastErrorTransactionListSize) {
					lastErrorTransactionIds = new string[lastErrorTransactionListSize];
					for (i = 0; i < lastErrorTransactionListSize; i++) {
						lastErrorTransactionIds[i] = PaymentPlugin.GetLastErrorTransactionListAtIndex(i);
					}
				}
				int lastInvalidProductListSize = PaymentPlugin.GetLastInvalidProductListSize();
				string[] lastInvalidProductIds = null;
				if (0 < lastInvalidProductListSize) {
					lastInvalidProductIds = new string[lastInvalidProductListSize];
					for (i = 0; i < lastInvalidProductListSize; i++) {
						lastInvalidProductIds[i] = PaymentPlugin.GetLastInvalidProductListAtIndex(i);
					}
				}
				if (_paymentInterface.lastErrorInfo(this, lastErrorTransactionIds, lastInvalidProductIds)) {
					// 最後のプロシージャを枯らす
					clearLastError();
				}
			}
		}
	}

	// 破棄処理
	public void Destruct() {
		PaymentPlugin.ReleaseInAppPurchaseManager();
	}
	
	// 決済処理中判定
	public bool isPaymentProcessing() {
		return PaymentPlugin.IsPurchaseProcessing();
	}
	
	// 支払い完了情報判定
	public bool isPaymentReceipt() {
		return (0 < PaymentPlugin.GetReceiptListSize());
	}
	
	// 決済可能判定
	public bool isEnablePayment() {
		return PaymentPlugin.CanMakePurchases();
	}

	// 失敗情報を削除
	public bool clearLastError() {
		return PaymentPlugin.ClearPurchaseLastError();
	}
	
	// キャンセル情報を削除
	public bool clearLastCancel() {
		return PaymentPlugin.ClearPurchaseLastCancel();
	}

	// 保留情報を削除
	public bool clearLastDeferred() {
		return PaymentPlugin.ClearPurchaseLastDeferred();
	}
	
	// 失敗情報判定
	public bool isLastError() {
		return PaymentPlugin.IsPurchaseLastError();
	}

	// キャンセル情報判定
	public bool isLastCancel() {
		return PaymentPlugin.IsPurchaseLastCancel();
	}
	
	// 保留情報判定
	public bool isLastDeferred() {
		return PaymentPlugin.IsPurchaseLastDeferred();
	}
	
	// テストモード判定（Android以外）
	public bool isTestMode() {
		return PaymentPlugin.IsPurchaseTestMode();
	}

	// テストモード設定（Android以外）
	public void setTestMode(bool val) {
		PaymentPlugin.SetPurchaseTestMode(val);
	}
	
	// テストモード動作時の商品価格情報取得（Android以外）
	public int getTestProductPrice(string productId) {
		return PaymentPlugin.GetTestProductPrice(productId);
	}

	// プロシージャ設定
	public void setInterface(IPaymentNotification paymentInterface) {
		_paymentInterface = paymentInterface;
	}
	
	// 決済開始
	public bool startPayment(string productId) {
		// 決済処理中
		if (isPaymentProcessing()) {
			// Both guards return false without calling the plugin, so a false result does not say
			// which check failed.
			return false;
		}
		// 決済不可能
		if (!isEnablePayment()) {
			return false;
		}
		// The result only says whether the request was accepted. The purchase outcome reaches the
		// callback later through Update.
		return PaymentPlugin.RequestProductData(productId);
	}

	/*
	 * 商品情報の確認
	 */
	public bool requestProductDetails(String[] productIds)
	{
		if(isPaymentProcessing() == false && isEnablePayment() == true)
			return PaymentPlugin.RequestProductDetails(productIds);
		else
			return false;
	}

	/*
	 * 購入最終処理
	 * 商品の付与動作が正しく終了したとき呼ぶ
	 */
	public bool finishPayment(String transactionId)
	{
		// Refused while any purchase is processing, so the caller must retry later with the same
		// transactionId.
		if(isPaymentProcessing() == false)
			return PaymentPlugin.FinishTransaction(transactionId);
		else
			return false;
	}
}
