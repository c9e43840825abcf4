/*
 * Builds and handles a payment request for derived payment classes. Each derived class supplies a
 * provider ID and adds its own post parameters, and getNlibPostParameter merges them with
 * provider_id and age_type. A successful load reloads the owner profile before base handling runs.
 * A nonzero data status is only recorded. A load failure opens a dialog that either retries the
 * request or marks it loaded. cryptReceipt compresses, encrypts and Base64-encodes receipt text
 * for derived classes.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Payment.php用データコンテナ.
/// </summary>
public class JsonData_Payment : JsonData {
}

/// <summary>
/// Payment.php用データコンテナベース.
/// </summary>
public abstract class LoadJsons_PaymentBase : ILoadJsonUserNlib<JsonData_Payment, PaymentResult> {
	public PaymentReceiptData[] receipt_data;
	public string transaction_ids;
	/// <summary>
	/// Sent as age_type in every parameter set that getNlibPostParameter builds.
	/// </summary>
	public int age_type;


	/// <summary>
	/// Written only through OnDataStatus.
	/// </summary>
	private int data_status;
	/// <summary>
	/// データステータス.
	/// </summary>
	public int DataStatus{
		get{
			return data_status;
		}
		private set{
			data_status = value;
		}
	}

	/// <summary>
	/// ポストパラメーターセット.
	/// </summary>
	protected abstract void getPaymentPostParameter(Dictionary<string,object> param);

	/// <summary>
	/// Dataの取得.
	/// </summary>
	public PaymentResult getPaymentResult(){
		// The result is read from the entry stored under key "0".
		return Get<PaymentResult>("0");
	}

	/// <summary>
	/// 読込終了でprofileを再読み込み.
	/// </summary>
	public override void OnLoad(){
		// The profile reload is started before base.OnLoad runs.
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noachive);
		base.OnLoad();
	}

	/// <summary>
	/// 異常時処理（StatusCode != 0).
	/// </summary>
	public override void OnDataStatus(int status){
		// Only stores the status; no dialog is shown here.
		DataStatus = status;
	}
		
	/// <summary>
	/// 異常時処理（ロード失敗）.
	/// </summary>
	public override void OnError (object message){
		// The message must split into at least four comma-separated parts: 0 and 1 are the dialog
		// text, 2 is the retry button label and 3 is the give-up button label.
		string[] msg = this.getMessage(new object[]{response_container.result_code,response_container.data_status});
		Dictionary<DialogController.selector,DialogController.Customize> customize =
			new Dictionary<DialogController.selector,DialogController.Customize>(){
				//ダイアログ処理
				{DialogController.selector.close_button , new DialogController.Customize(){
						text = msg[2],
						action = new Action(()=>{
							Action reloadAction = new Action(()=>{ //setTimeoutで再ロード（ダイアログcloseよりも先に再生成させる）.
								// Each retry adds another Timer component to this object.
								this.gameObject.AddComponent<Timer>().WaitForCallback(0.1f,()=>{
									Reload();
								});
							});
							DialogController.setActive(false, reloadAction);
						})
					}
				 },
				{DialogController.selector.focus_button , new DialogController.Customize(){
						text = msg[3],
						action = new Action(()=>{
							// Ends the request as loaded without retrying.
							setLoaded(true);
							DialogController.setActive(false, null);
						})
					}
				 }
			};
		DialogController.setActive(new string[]{msg[0],msg[1]},customize,DialogRequestManager.Request.RequestType.message);
	}

	/// <summary>
	/// OnErrorメッセージ取得.
	/// </summary>
	private string[] getMessage(object[] obj = null){
		// A null argument becomes an empty array before it is passed to Messages.get.
		return Messages.get(LocationEntityBase<BackGroundFrame>.getInstance().transform,"LoadJsons_PaymentBase.getMessage",obj ?? new object[0]).Split (',');
	}
		
	/// <summary>
	/// Nlibポストパラメーター取得.
	/// </summary>
	protected override Dictionary<string,object> getNlibPostParameter(){
        // A derived class may add keys here or overwrite these two.
        var param = new Dictionary<string, object>{                     //パラメーター基本データセット
            {"provider_id",ProviderID},
            {"age_type",age_type},
        };

		// If the derived setter throws, the error is logged and the dictionary is still returned
		// with whatever was set before the throw.
		try{
			this.getPaymentPostParameter(param);						//派生毎にパラメーターセット処理
		}catch(Exception e){
			Debug.LogError("Error Payemnt...@getNlibPostParameter\n{0}",e);
		}
		return param;
	}

	/// <summary>
	/// レシートデータ暗号化.
	/// </summary>
	protected virtual string cryptReceipt (string data, string sessionKey){					//領収書データ暗号化
		// The compressed output must fit in this fixed 4096-byte buffer.
		byte[] cryptData = new byte[4096];						//圧縮・暗号化用のデータ達
		byte[] headerData = System.Text.Encoding.UTF8.GetBytes (data);
		int cryptDataSize = PluginInterface.GZDeflate (cryptData, headerData, headerData.Length, 3);
		// Only the first cryptDataSize bytes are encrypted and then Base64-encoded.
		PackUtility.cryptDataFromKey (true, cryptData, 0, cryptDataSize, sessionKey, true);
		string base64Data = Convert.ToBase64String (cryptData, 0, cryptDataSize);
		return base64Data;
	}

	/// <summary>
	/// providerID.
	/// </summary>
	protected abstract int ProviderID{
		get;
	}
}
