/// <summary>
/// 課金マスタデータ.
/// </summary>
public class MstPaymentProductDataGetter : ISettingGetter<MstPaymentProduct.Data>{

}
