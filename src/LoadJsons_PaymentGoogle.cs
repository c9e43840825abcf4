using System.Collections.Generic;

/// <summary>
/// Googleプレイ課金: sends the Google Play receipts, encrypted with the session key.
/// </summary>
public class LoadJsons_PaymentGoogle : LoadJsons_PaymentBase
{
	public override string getMyApiName() { return ApiTarget.Name.PaymentGoogle.ToString(); }

	/// <summary>
	/// 1: Apple, 2: Google.
	/// </summary>
	protected override int ProviderID { get { return 2; } }

	protected override void getPaymentPostParameter(Dictionary<string, object> param)
	{
		param.Add("receipt_data", cryptReceipt(LitJson.JsonMapper.ToJson(receipt_data), Account.Param.session_key));
		param.Add("transaction_ids", transaction_ids);
	}
}
