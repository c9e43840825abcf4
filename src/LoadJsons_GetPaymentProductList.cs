/// <summary>
/// アプリ課金商品リスト取得: the products of the store, one MstPaymentProduct.Data a row, read by
/// MstPaymentProductDataGetter. The call posts no parameters.
/// </summary>
public class LoadJsons_GetPaymentProductList : ILoadJsonUserNlib<JsonData_MstPaymentProduct, MstPaymentProduct.Data>
{
	public override string getMyApiName() { return ApiTarget.Name.GetPaymentProductList.ToString(); }
}
